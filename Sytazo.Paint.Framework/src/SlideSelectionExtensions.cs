/*
 * Stores selection state for each Slide in three private attached properties: the selection box
 * layer, a level-sorted editable collection of selected elements, and a read-only wrapper over
 * that same collection. Either collection getter creates both collections together on first
 * request. GetSelectionBoxLayer creates the layer on first request, and
 * DetachSelectionBoxLayerWhenEmpty removes it once it has no children. Element queries find the
 * element's slide and then ask the layer's selection operators or the selected collection. Select,
 * Unselect and the Try variants hand the work to the slide's ClearAndSelect and Reselect, and the
 * Try forms do so only when the slide is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 提供 <see cref="Slide"/> 选择相关的拓展方法。
    /// </summary>
    public static class SlideSelectionExtensions
    {
        /// <summary>
        /// The layer stays stored here even while it is detached from the slide, so a later request
        /// reuses the same object.
        /// </summary>
        private static readonly DependencyProperty SelectionBoxLayerProperty =
           DependencyProperty.RegisterAttached(@"SelectionBoxLayer", typeof(SelectionBoxs.SelectionBoxLayer),
                                               typeof(SlideSelectionExtensions), new PropertyMetadata(default(SelectionBoxs.SelectionBoxLayer)));

        private static readonly DependencyProperty EditableSelectedElementsProperty =
            DependencyProperty.RegisterAttached(@"EditableSelectedElements", typeof(LevelSortedElementCollection),
                                                typeof(SlideSelectionExtensions),
                                                new PropertyMetadata(default(LevelSortedElementCollection)));

        private static readonly DependencyProperty SelectedElementsProperty =
            DependencyProperty.RegisterAttached(@"SelectedElementCollection", typeof(ReadOnlyCollection<Element>),
                                                typeof(SlideSelectionExtensions), new PropertyMetadata(default(PropertyChangedCallback)));


        /// <summary>
        /// 获取当前页面<b>附加的</b>选择框层。
        /// 当请求时，如果页面内不存在选择框层，则会自动创建。
        /// </summary>
        /// <param name="slide">页面。</param>
        /// <returns>页面的选择框层。</returns>
        public static SelectionBoxs.SelectionBoxLayer GetSelectionBoxLayer(this Slide slide)
        {
            // Creating the layer only stores it on the slide; attaching it is left to
            // GetAttachedSelectionBoxLayer.
            var layer = (SelectionBoxs.SelectionBoxLayer) slide.GetValue(SelectionBoxLayerProperty);
            if (layer != null) return layer;
            layer = new SelectionBoxs.SelectionBoxLayer();
            slide.SetValue(SelectionBoxLayerProperty, layer);
            return layer;
        }

        /// <summary>
        /// 获取页面上当前附加的选择框层上<b>所有已附加</b>的选择操作器。
        /// </summary>
        /// <remarks>
        /// 比如说当前已选中 3 个涂鸦元素和 1 个图片元素，那么将会附加两个选择操作器，分别控制涂鸦和图片，因此会返回 2 个操作器。
        /// 注意，仅会返回<b>已附加</b>的操作器，可能会有些选择操作器正在缓存等待状态，不会被返回。
        /// <seealso cref="GetSelectionBoxLayer"/>
        /// </remarks>
        /// <param name="slide">页面。</param>
        /// <returns>当前页面选择框层上<b>所有已附加</b>的选择操作器。</returns>
        public static IEnumerable<SelectionBoxs.ISelectionOperator> GetSelectionOperators(this Slide slide)
        {
            // The property is read directly rather than through GetSelectionBoxLayer, so asking
            // for operators never creates a layer, and with no layer the result is empty. Only
            // children that implement ISelectionOperator are returned.
            var layer = (SelectionBoxs.SelectionBoxLayer) slide.GetValue(SelectionBoxLayerProperty);
            return layer == null ? Enumerable.Empty<SelectionBoxs.ISelectionOperator>() : layer.Children.OfType<SelectionBoxs.ISelectionOperator>();
        }

        [CanBeNull]
        [SuppressMessage("ReSharper", "ReturnTypeCanBeNotNullable")]
        public static SelectionBoxs.SelectionBoxLayer GetAttachedSelectionBoxLayer(this Slide slide)
        {
            // Null comes back only when the layer is detached and TryAttach fails; in both cases
            // the layer stays stored on the slide.
            var layer = GetSelectionBoxLayer(slide);
            if (layer.IsAttached) return layer;
            if (!layer.TryAttach(slide)) return null;
            return layer;
        }

        /// <summary>
        /// 当前页面没有任何选择框操作器时，将当前选择框层从页面上移除。
        /// </summary>
        /// <param name="slide">页面。</param>
        public static void DetachSelectionBoxLayerWhenEmpty(this Slide slide)
        {
            var layer = (SelectionBoxs.SelectionBoxLayer) slide.GetValue(SelectionBoxLayerProperty);
            if (layer == null) return;
            // A layer that still has children of any kind is kept.
            if (layer.Children.Any()) return;
            if (layer.IsAttached)
                layer.Detach();
            // Once the value is cleared, the next GetSelectionBoxLayer call creates a fresh layer.
            slide.ClearValue(SelectionBoxLayerProperty);
        }

        /// <summary>
        /// 判断给定的元素当前是否正在被<b>形变</b>。
        /// </summary>
        /// <remarks>
        /// 尽管选中的元素可能会有 N 个，但当进行移动、缩放、旋转等<b>只改变元素形状</b>的操作时，实际只有单个元素处于活动状态，其他的元素则类似快照一样与之同步。
        /// </remarks>
        /// <param name="element">待检查的元素。</param>
        /// <returns>该元素当前正在被操作，则返回 <c>true</c>。</returns>
        public static bool GetIsTransforming(this Element element)
        {
            // An element that is on no slide never counts as transforming. Otherwise it is
            // transforming when any operator whose selection contains it reports IsTransforming.
            var slide = Slide.GetSlide(element);
            return slide != null &&
                   slide.GetSelectionOperators()
                        .Where(x => x.SelectedElements.Contains(element))
                        .Any(x => x.IsTransforming);
        }

        /// <summary>
        /// 判断当前元素是否被选中。
        /// </summary>
        /// <param name="element">待检查的元素。</param>
        /// <returns>该元素所在页面已选中该元素，则返回 <c>true</c>。</returns>
        public static bool GetIsSelected(this Element element)
        {
            var slide = Slide.GetSlide(element);
            // GetSelectedElements creates the slide's selection collections if they do not exist
            // yet, so this query can allocate them.
            return slide != null &&
                   slide.GetSelectedElements().Contains(element);
        }

        /// <summary>
        /// 获取包含当前给定元素的选择操作器。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <returns>选择操作器实例。如果当前元素没有被选中，则返回 null。</returns>
        [CanBeNull]
        internal static SelectionBoxs.ISelectionOperator GetContainingOperator([NotNull] this Element element)
        {
            // Unlike the queries above, an element that is on no slide throws instead of giving
            // false or null. Null is returned only when no operator contains the element, and when
            // several do, the first one listed is returned.
            if (element == null) throw new ArgumentNullException(nameof(element));

            var slide = Slide.GetSlide(element);
            if (slide == null) throw new InvalidOperationException("不在 Slide 上的元素无法获取选择框。");

            return slide.GetSelectionOperators()
                        .FirstOrDefault(x => x.SelectedElements.Contains(element));
        }

        /// <summary>
        /// 获取可编辑的已选中的元素集合。
        /// </summary>
        /// <remarks>
        /// 这是应用框架内部对已选中的元素集合的操作方式。
        ///
        /// 若需要查询已选中的元素集合，应使用 <see cref="SlideSelectionExtensions.GetSelectedElements(Slide)"/> 或
        /// <see cref="SlideSelectionExtensions.GetOriginSelectedElements(Slide)"/>。
        ///
        /// 若需要修改选中状态，可以调用<see cref="SlideSelectionExtensions.Unselect(Slide)"/>和<see cref="SlideSelectionExtensions.Select(Slide, IEnumerable{Element})"/>。
        /// </remarks>
        /// <param name="slide">需要获取选中元素集合的页面。</param>
        /// <returns>已选中的元素集合。</returns>
        [NotNull]
        internal static LevelSortedElementCollection GetEditableSelectedElements(this Slide slide)
        {
            var collection = (LevelSortedElementCollection) slide.GetValue(EditableSelectedElementsProperty);
            // Both collections are created by one call, so through these methods a slide never
            // holds one without the other.
            if (collection == null)
                (collection, _) = InitSlideSelectedElementsProperty(slide);

            return collection;
        }

        [Obsolete("此方法已过时，请使用 GetSelectedElements 代替。调用此方法只会抛出 NotSupportedException 异常")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        internal static void SelectedElements(this Slide slide)
        {
            throw new NotSupportedException("此方法已过时，请使用 GetSelectedElements 代替");
        }

        /// <summary>
        /// 获取已选中的元素集合。
        /// </summary>
        /// <remarks>
        /// 此接口提供的集合<b>不可修改</b>，即 <see cref="IList{T}"/>.<see cref="ICollection{T}.IsReadOnly"/> 属性返回 <c>true</c>，且修改时会抛出 <see cref="NotSupportedException"/>。
        /// </remarks>
        /// <param name="slide">需要获取已选中元素集合的页面。</param>
        /// <returns>已选中的元素集合。</returns>
        [NotNull]
        public static ReadOnlyCollection<Element> GetSelectedElements(this Slide slide)
        {
            var collection = (ReadOnlyCollection<Element>) slide.GetValue(SelectedElementsProperty);
            if (collection == null)
                (_, collection) = InitSlideSelectedElementsProperty(slide);

            return collection;
        }

        private static (LevelSortedElementCollection, ReadOnlyCollection<Element>) InitSlideSelectedElementsProperty(Slide slide)
        {
            var sortedCollection   = new LevelSortedElementCollection(slide);
            // ReadOnlyCollection wraps the sorted collection instead of copying it, so edits made
            // through GetEditableSelectedElements are visible through GetSelectedElements.
            var readonlyCollection = new ReadOnlyCollection<Element>(sortedCollection);
            slide.SetValue(EditableSelectedElementsProperty, sortedCollection);
            slide.SetValue(SelectedElementsProperty,         readonlyCollection);

            return (sortedCollection, readonlyCollection);
        }


        /// <summary>
        /// 获取已选中的元素的原始顺序集合。
        /// </summary>
        public static ReadOnlyCollection<Element> GetOriginSelectedElements(this Slide slide)
        {
            // Origin is read through GetEditableSelectedElements, so calling this also creates the
            // collections when they are missing.
            var collection = GetEditableSelectedElements(slide);
            return collection.Origin;
        }

        /// <summary>
        /// 选中<b>当前页面</b>上的<b>给定</b>的元素。
        /// </summary>
        /// <param name="slide">选中元素将位于该页上。</param>
        /// <param name="elements">待选中的元素。</param>
        /// <exception cref="ArgumentNullException"><paramref name="elements"/> 参数为 null。</exception>
        public static void Select(this Slide slide, IEnumerable<Element> elements)
        {
            // An array is passed on as it is; any other sequence is copied once into a new array
            // before ClearAndSelect.
            slide.ClearAndSelect((elements as Element[]) ?? elements.ToArray());
        }

        /// <summary>
        /// 取消页面上所有元素的选中状态。
        /// </summary>
        /// <param name="slide">需要取消选中的元素所在的页。</param>
        public static void Unselect(this Slide slide)
        {
            // Passing an empty array down the same path clears the selection.
            slide.ClearAndSelect(Array.Empty<Element>());
        }

        public static bool TrySelect(this Slide slide, IEnumerable<Element> elements)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            // On a slide that is not loaded nothing is selected, and the false result is the only
            // sign of that.
            if (slide.IsLoaded)
            {
                Select(slide, elements);
                return true;
            }

            return false;
        }

        public static bool TryUnselect(this Slide slide)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (slide.IsLoaded)
            {
                Unselect(slide);
                return true;
            }
            return false;
        }

        public static bool TryReselect(this Slide slide, IEnumerable<Element> elements)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            if (slide.IsLoaded)
            {
                // Reselect takes an IList, so a list is passed through as it is and any other
                // sequence is copied into a new List.
                slide.Reselect(elements as IList<Element> ?? elements.ToList());
                return true;
            }

            return false;
        }
    }
}
