namespace Sytazo.Paint.Framework.Elements
{
    using Sytazo.Diagnostics.Annotations;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using Sytazo.Paint.Framework.Level;
    using Sytazo.Paint.Framework.Operations;
    using Sytazo.Windows;
    
    /// <summary>
    /// 定义一个窗体上的组合元素。
    /// </summary>
    public abstract class GroupElementBase : Element, IGroupElement, IElementContainer
    {
        /// <summary>
        /// 代表 <see cref="IsGroupInnerSelected"/> 的 <see cref="DependencyProperty"/>。
        /// </summary>
        public static readonly DependencyProperty IsGroupInnerSelectedProperty =
            DependencyProperty.RegisterAttached("IsGroupInnerSelected", typeof(bool), typeof(Element), new PropertyMetadata(false, GroupInnerSelectedChanged));

        /// <summary>
        /// 用于标记元素是底层组的组成元素。
        /// </summary>
        internal static readonly System.Windows.DependencyProperty IsGroupInnerElementProperty =
            DependencyProperty.RegisterAttached("IsGroupInnerElement", typeof(bool), typeof(GroupElementBase), new PropertyMetadata(false));

        /// <summary>
        /// 获取所有选中的组合元素。
        /// </summary>
        public abstract IEnumerable<Element> InnerSelections { get; }

        ///// <summary>
        ///// 获取选中的组合元素。
        ///// </summary>
        [Obsolete("请使用InnerSelections代替", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract Element InnerSelection { get; }

        /// <summary>
        /// 获取组合中的所有元素。
        /// </summary>
        public abstract ICollection<Element> Elements { get; }

        /// <summary>
        /// 将组合中的元素组合起来。
        /// </summary>
        public abstract void Group();

        /// <summary>
        /// 选中指定元素并且取消选中其他元素。
        /// </summary>
        /// <param name="innerElement">要选中的元素。</param>
        public abstract void InnerSelect([CanBeNull] Element innerElement);

        /// <summary>
        /// 取消组合内元素的选中状态（选中框）
        /// </summary>
        public abstract void RemoveInnerSelectionBoxes();

        /// <summary>
        /// 取消组合内元素的选中状态（选中框）
        /// </summary>
        [Obsolete("请使用RemoveInnerSelectionBoxes代替", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract void RemoveInnerSelectionBox();

        /// <summary>
        /// 将组合元素打散并将结果返回。
        /// </summary>
        /// <returns>被打散的元素集合。</returns>
        /// <remarks>在组合或打散之后不再表示其地位，并且其状态信息也不用保留。</remarks>
        public abstract IList<Element> Ungroup();

        /// <summary>
        /// 当前容器是否选中任一子节点
        /// </summary>
        /// <param name="sender">事件原始调用者。</param>
        /// <param name="e">附加的事件参数。</param>
        protected abstract void OnIsGroupInnerSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e);

        /// <summary>
        /// 将组合中的元素组合起来，并返回组合结果。
        /// </summary>
        /// <param name="isAutoAddToSlide">是否自动添加到页面上。</param>
        /// <returns>组合结果。</returns>
        public abstract ElementGroupingResult Group(bool isAutoAddToSlide);

        /// <summary>
        /// 将组合元素打散，并返回打散结果。
        /// </summary>
        /// <param name="isNewLevelRequired">是否需要新的层级。</param>
        /// <param name="isAutoSelect">是否自动选中打散后的元素。</param>
        /// <returns>打散结果。</returns>
        public abstract ElementGroupingResult Ungroup(bool isNewLevelRequired, bool isAutoSelect = true);

        /// <summary>
        /// 获取 <see cref="IsGroupInnerSelectedProperty"/> 属性的值。
        /// </summary>
        /// <param name="element">获取哪个元素的值。</param>
        /// <returns>属性的值。</returns>
        internal static bool GetIsGroupInnerSelected(Element element)
        {
            // The property is registered as bool with a default of false, so the cast never meets
            // null.
            return (bool)element.GetValue(IsGroupInnerSelectedProperty);
        }

        /// <summary>
        /// 设置 <see cref="IsGroupInnerSelectedProperty"/> 属性的值。
        /// </summary>
        /// <param name="element">附加到哪个元素上。</param>
        /// <param name="value">属性的值。</param>
        internal static void SetIsGroupInnerSelected(Element element, bool value)
        {
            // WPF calls the change callback only when the value actually changes, so setting the
            // current value again raises nothing.
            element.SetValue(IsGroupInnerSelectedProperty, value);
        }

        /// <summary>
        /// 从附近元素的 <see cref="IsGroupInnerSelectedProperty"/> 属性获得变更通知。
        /// </summary>
        /// <param name="sender">
        /// 可能需要支持 <see cref="EventHandler"/> 附加属性的可视元素。
        /// </param>
        /// <param name="e">附加的事件参数。</param>
        private static void GroupInnerSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //当底层组的元素IsGroupInnerSelected属性被变更时，触发GroupElementBase的OnGroupInnerSelectedChanged方法，按需调用父级隶属组的IsGroupInnerSelected属性变更方法
            var element = (Element)sender;

            // The sender must be an Element, or the cast above throws. The nearest
            // GroupElementBase among the visual ancestors is notified, and an element outside any
            // group is ignored.
            var group = element.VisualAncestor<GroupElementBase>();
            group?.OnIsGroupInnerSelectedChanged(sender, e);
        }

        /// <summary>
        /// 获取 <see cref="IsGroupInnerElementProperty"/> 属性的值。
        /// </summary>
        /// <param name="element">获取哪个元素的值。</param>
        /// <returns>属性的值。</returns>
        internal static bool GetIsGroupInnerElement(Element element)
        {
            // Unlike IsGroupInnerSelected, this marker has no change callback; setting it only
            // stores the value.
            return (bool)element.GetValue(IsGroupInnerElementProperty);
        }

        /// <summary>
        /// 设置 <see cref="IsGroupInnerElementProperty"/> 属性的值。
        /// </summary>
        /// <param name="element">附加到哪个元素上。</param>
        /// <param name="value">属性的值。</param>
        internal static void SetIsGroupInnerElement(Element element, bool value)
        {
            element.SetValue(IsGroupInnerElementProperty, value);
        }

        /// <summary>
        /// 获取当前组合元素的子节点集合。
        /// </summary>
        /// <returns></returns>
        IList<ILevelElement> IElementContainer.GetLevelElementList()
        {
            // Returns a new list, so changing it does not change Elements. Every element must
            // implement ILevelElement or the cast throws while the list is built.
            return this.Elements.Cast<ILevelElement>().ToList();
        }
    }
}
