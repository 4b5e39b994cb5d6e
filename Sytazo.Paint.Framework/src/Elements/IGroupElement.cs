using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Elements
{
    /// <summary>
    /// 分组组件。
    /// </summary>
    public interface IGroupElement
    {
        /// <summary>
        /// 将所有选中的元素组合起来。
        /// </summary>
        /// <returns>本次组合的结果，包含已组合或失败元素信息。</returns>
        /// <param name="isAutoAddToSlide">是否自动将组合元素添加到页面中， 当其值为 <see langword="false"/> 时，还需要使用者将组合元素添加到页面中才行，否则会报 EpRollback 错误。</param>
        ElementGroupingResult Group(bool isAutoAddToSlide);

        /// <summary>
        /// 解开组合中选中的元素。
        /// </summary>
        /// <param name="isNewLevelRequired">
        /// 是否让解组后的子元素使用新的图层级别。
        /// <para>true，应用新的组图层级；false，应用组元素原有的位置。</para>
        /// </param>
        /// <returns>本次解组合的结果，包含已解组合或失败元素信息。</returns>
        /// <remarks>
        /// 内部的子元素将成为外部图层级别的一部分。
        /// </remarks>
        ElementGroupingResult Ungroup(bool isNewLevelRequired, bool isAutoSelect = true);

        /// <summary>
        /// 将所有选中的元素组合起来。
        /// </summary>
        /// <remarks>该接口已经不建议使用，新的接口请参考<see cref="Group(bool)"/></remarks>
        [Obsolete("请使用 ElementGroupResult Group(bool isAutoAddToSlide) 代替", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void Group();

        /// <summary>
        /// 解开组合中选中的元素。
        /// </summary>
        /// <returns> 解组的元素列表 </returns>
        /// <remarks>
        /// 内部的子元素将成为外部图层级别的一部分。
        /// 需要注意的是，该接口已经不建议使用，新的接口请参考<see cref="Ungroup(bool, bool)"/>。
        /// </remarks>
        [Obsolete("请使用 ElementGroupResult Ungroup(bool isElementUseNewLevel, bool isAutoSelect = true) 代替", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        IList<Element> Ungroup();

        /// <summary>
        /// 获取内部选择的一组内部元素。
        /// </summary>
        IEnumerable<Element> InnerSelections { get; }

        /// <summary>
        /// 分组中所有的元素。
        /// </summary>
        ICollection<Element> Elements { get; }
        /// <summary>
        /// 移除内部选择的元素选择框
        /// </summary>
        void RemoveInnerSelectionBoxes();

        /// <summary>
        /// 内部有元素选择时进入时调用，无元素传 null
        /// </summary>
        /// <param name="innerElement"></param>
        void InnerSelect([CanBeNull] Element? innerElement);
    }
}
