/*
 * Base for aligners that compare sizes against other elements. Preparation collects the
 * transformed bounds of the stationary elements into ElementBoundsList, merging near-duplicates,
 * for subclasses to use. The aligner acts as its own Rect comparer, so merging uses Nearly.Equals
 * at AlignThreshold.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Sytazo.Mathematics;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 以 <see cref="Element"/> 为对齐目标的基准共存在修改时的辅助线获取器。该类是所有长度对齐辅助线获取器的基类，实现了一些通用的行
    /// 为，如提供了一个原始的辅助线获取结果列表，否则需要单独处理辅助线位置的平移。
    /// </summary>
    public abstract class LengthAligner : AlignerBase, IEqualityComparer<Rect>
    {
        /// <summary>
        /// 获取对齐过程中产生的原始的辅助线数据。
        /// </summary>
        protected ReadOnlyCollection<Rect> ElementBoundsList { get; private set; }

        /// <summary>
        /// 参考当前页面修改时状态容器中的所有元素的位置信息和几何形状生成定位辅助线。
        /// </summary>
        ///
        /// <param name="slide">
        /// 当前正在编辑的页面。
        /// </param>
        /// <param name="staticElements">
        /// 定位后将保持原位置的元素列表。
        /// </param>
        /// <param name="operatingElements">
        /// 即将参与定位操作并移动的元素列表。
        /// </param>
        protected sealed override void PrepairCore(Slide slide, ICollection<Element> staticElements, ICollection<Element> operatingElements)
        {
            // The list is filled only when exactly one element is being operated on, and is empty
            // for zero or several. Distinct keeps the first rectangle it meets and drops later
            // ones that compare equal to a kept one.
            var elementBoundsList = operatingElements.Count == 1 ? this.Filter(staticElements, operatingElements).Select(x => x.TransformedBounds()).Distinct(this).ToList() : new List<Rect>();
            this.ElementBoundsList = new ReadOnlyCollection<Rect>(elementBoundsList);
        }

        /// <summary>
        /// 参考当前正在操作的元素列表过滤出此次对齐操作需要考虑的元素，默认的过滤器提供了不进行过滤的行为，子类可以根据需要对过滤器进行重写。
        /// </summary>
        ///
        /// <param name="staticElements">
        /// 当前页面中参与对齐操作的固定元素。
        /// </param>
        /// <param name="operatingElements">
        /// 当前页面中正在参与对齐操作的元素。
        /// </param>
        /// 
        /// <returns>
        /// 过滤后的元素列表。
        /// </returns>
        protected virtual IEnumerable<Element> Filter(ICollection<Element> staticElements, ICollection<Element> operatingElements)
        {
            return staticElements;
        }

        bool IEqualityComparer<Rect>.Equals(Rect x, Rect y)
        {
            return Nearly.Equals(x, y, AlignThreshold);
        }

        int IEqualityComparer<Rect>.GetHashCode(Rect bounds)
        {
            // A constant hash puts every rectangle in one bucket, so Distinct compares each
            // candidate by Equals against every kept rectangle. A tolerance comparison needs this,
            // because nearly equal rectangles could otherwise hash apart.
            return 0;
        }
    }
}
