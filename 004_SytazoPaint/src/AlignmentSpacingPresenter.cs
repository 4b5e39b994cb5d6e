/*
 * Draws an AlignmentSpacing as a dimension line through the gap's center, running from one side of
 * the gap to the other. Each end gets a short perpendicular tick and two strokes that form an
 * arrowhead pointing outward. Coordinates pass through BoardPoint first, and the tick and arrow
 * lengths are fixed offsets added after that mapping.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一个衡量间距的移动对齐线呈现器。
    /// </summary>
    public sealed class AlignmentSpacingPresenter : AlignmentPresenter<AlignmentSpacing>
    {
        private readonly Pen _pen = new Pen(
            new SolidColorBrush(Color.FromRgb(121, 172, 46)), 1);
        /// <summary>
        /// Half-length of each end tick and the leg size of each arrow stroke, so each tick spans 2
        /// × 5 = 10 units.
        /// </summary>
        private const double EndLength = 5;

        protected override void OnRender(DrawingContext dc, AlignmentSpacing bounds)
        {
            // A horizontal gap gets a line at the center's Y from Left to Right; the other branch
            // draws at the center's X from Top to Bottom.
            if (bounds.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                var center = bounds.Center;
                var point1 = BoardPoint(bounds.Left, center.Y);
                center = bounds.Center;
                var point2 = BoardPoint(bounds.Right, center.Y);
                // 左边
                dc.DrawLine(_pen, point1 + new Vector(0, -EndLength), point1 + new Vector(0, EndLength));
                // 右边
                dc.DrawLine(_pen, point2 + new Vector(0, -EndLength), point2 + new Vector(0, EndLength));
                // 主线
                dc.DrawLine(_pen, point1, point2);
                // 左边终结器
                dc.DrawLine(_pen, point1, point1 + new Vector(EndLength, -EndLength));
                // Both strokes leave point1 toward the right, so the arrowhead's tip sits on
                // point1 and points left.
                dc.DrawLine(_pen, point1, point1 + new Vector(EndLength, EndLength));
                // 右边终结器
                dc.DrawLine(_pen, point2, point2 + new Vector(-EndLength, -EndLength));
                // Mirrored strokes leave point2 toward the left, so this tip points right.
                dc.DrawLine(_pen, point2, point2 + new Vector(-EndLength, EndLength));
            }
            else
            {
                var center = bounds.Center;
                var point1 = BoardPoint(center.X, bounds.Top);
                center = bounds.Center;
                var point2 = BoardPoint(center.X, bounds.Bottom);
                // 上边
                dc.DrawLine(_pen, point1 + new Vector(-EndLength, 0), point1 + new Vector(EndLength, 0));
                // 下边
                dc.DrawLine(_pen, point2 + new Vector(-EndLength, 0), point2 + new Vector(EndLength, 0));
                // 主线
                dc.DrawLine(_pen, point1, point2);
                // 上边终结器
                dc.DrawLine(_pen, point1, point1 + new Vector(-EndLength, EndLength));
                dc.DrawLine(_pen, point1, point1 + new Vector(EndLength, EndLength));

                // 下边终结器
                dc.DrawLine(_pen, point2, point2 + new Vector(-EndLength, -EndLength));
                dc.DrawLine(_pen, point2, point2 + new Vector(EndLength, -EndLength));
            }
        }
    }
}
