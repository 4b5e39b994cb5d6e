/*
 * Snaps a dragged point to horizontal and vertical guide lines built from the stationary elements.
 * PrepairCore keeps only visible, hit-testable elements and stores the line group the subclass
 * computes. Align(Rect, Point) then searches that group for the nearest line on each axis and
 * reports the offset plus the matched line. The default ComputeAlignmentsOverride yields no lines,
 * so Align never snaps unless a subclass supplies them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 参考位置对齐的辅助线获取器。
    /// </summary>
    public abstract class PositionAligner : AlignerBase
    {
        /// <summary>
        /// 获取最近的对齐辅助线组。
        /// </summary>
        protected AlignmentLineGroup AlignmentLineGroup { get; private set; }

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
            this.AlignmentLineGroup = this.ComputeAlignmentsOverride(slide, staticElements.Where(x=> x.IsVisible && x.IsHitTestVisible));
        }

        /// <summary>
        /// 参考保持原位置的可见元素生成定位辅助线，默认不生成任何辅助线。
        /// </summary>
        ///
        /// <param name="slide">
        /// 当前正在编辑的页面。
        /// </param>
        /// <param name="leftElements">
        /// 定位后将保持原位置的元素列表。
        /// </param>
        /// 
        /// <returns>
        /// 生成辅助线的数据对象 <see cref="AlignmentLineGroup"/>。
        /// </returns>
        protected virtual AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            return new AlignmentLineGroup(Enumerable.Empty<AlignmentLine>());
        }

        /// <summary>
        /// 参考由 <see cref="PositionAligner.PrepairCore(Slide,ICollection{Element},ICollection{Element})"/> 准备的辅助线定位指定的坐
        /// 标点，然后产生使该点与辅助线重合所需要的偏移量。
        /// </summary>
        ///
        /// <param name="bounds">
        /// 用于计算的坐标范围，不能为空。
        /// </param>
        /// <param name="point">
        /// 用于计算的坐标点。
        /// </param>
        /// <returns>
        /// <see cref="AlignResult"/> 的一个实例，该实例用于指定使指定坐标点重合在辅助线上需要进行的偏移和这些辅助线。如果某一方向没有符合
        /// 条件的对齐辅助线，响应方向的辅助线列表将会是一个空列表，即不带任何元素。
        /// </returns>
        public sealed override AlignResult Align(Rect bounds, Point point)
        {
            // Each threshold starts at AlignThreshold and shrinks to the best distance found, so a
            // later line must be strictly closer to win. Among equal distances, the first line in
            // sorted order stays.
            var horizontalThreshold = AlignThreshold;
            var verticalThreshold = AlignThreshold;

            var x = point.X;
            var y = point.Y;

            AlignmentLine verticalAlignment = null;
            AlignmentLine horizontalAlignment = null;

            // Horizontal lines sit at a Y position and therefore drive the vertical result, while
            // vertical lines drive the horizontal result.
            foreach (var row in this.AlignmentLineGroup.HorizontalLines)
            {
                var diff = AlignerBase.RoundAbs(row.Position, point.Y);
                if (diff < verticalThreshold)
                {
                    verticalThreshold = diff;
                    y = row.Position;
                    verticalAlignment = new AlignmentLine(row.PointMin, row.PointMax);
                }
            }

            foreach (var column in this.AlignmentLineGroup.VerticalLines)
            {
                var diff = AlignerBase.RoundAbs(column.Position, point.X);
                if(diff < horizontalThreshold)
                {
                    horizontalThreshold = diff;
                    x = column.Position;
                    horizontalAlignment = new AlignmentLine(column.PointMin, column.PointMax);
                }
            }

            // A snap on an axis is kept only when the point lies on an edge of bounds within
            // AlignThreshold. Example: with bounds top 100 and bottom 200, a point at Y 150
            // discards any vertical snap because it sits on neither edge.
            if (!Nearly.Equals(bounds.Top, point.Y, AlignThreshold) && !Nearly.Equals(bounds.Bottom, point.Y, AlignThreshold))
            {
                y = point.Y;
                verticalAlignment = null;
            }

            if (!Nearly.Equals(bounds.Left, point.X, AlignThreshold) && !Nearly.Equals(bounds.Right, point.X, AlignThreshold))
            {
                x = point.X;
                horizontalAlignment = null;
            }

            // The offset is the snapped position minus the original. A point at Y 103 snapped to a
            // line at Y 100 gives Offset.Y of -3, and an unsnapped axis gives 0.
            var offsetVector = new Point(x, y) - point;

            var h =
                new SingleAlignResult(offsetVector.X,
                    (horizontalAlignment != null ? new[] {horizontalAlignment} : Enumerable.Empty<AlignmentLine>()));
            var v =
                new SingleAlignResult(offsetVector.Y,
                    (verticalAlignment != null ? new[] {verticalAlignment} : Enumerable.Empty<AlignmentLine>()));
            var r =
                new AlignResult(h, v);
            // ApplyOffset on a Point now returns the point moved by Offset, so in the example
            // above (50, 103) becomes (50, 100).
            r.SetApplyMethod<Point>((result, p) => p + result.Offset);
            return r;
        }
    }
}
