/*
 * Draws a dimension marker for an AlignmentLength: a line parallel to one side of a rectangle,
 * pushed outward by a fixed distance, with end ticks and arrowheads at both ends.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示贴边或等间隔的长度绘制接口。
    /// </summary>
    public sealed class AlignmentLengthPresenter : AlignmentPresenter<AlignmentLength>
    {
        private const double EndLength = 5;

        private readonly Pen _pen = new Pen(new SolidColorBrush(Color.FromRgb(121, 172, 46)), 1);

        protected override void OnRender(DrawingContext dc, AlignmentLength line)
        {
            // This is the sign of the outward push. Left and Top markers move toward negative
            // coordinates (-5), while Right and Bottom markers move toward positive coordinates
            // (+5).
            var mult = line.Direction == AlignmentLength.BoundsDirection.Left ||
                       line.Direction == AlignmentLength.BoundsDirection.Top
                           ? -EndLength
                           : EndLength;

            Point p1, p2;
            // Top and Bottom markers run along X at line.Position. Example with identity
            // BoardPoint, Top, Position 100 and X from 0 to 50: the main line sits at y 95 from x
            // 0 to 50, the end ticks span y 90 to 100, and the left arrowhead strokes run from
            // (0,95) to (5,90) and to (5,100).
            if (line.Direction == AlignmentLength.BoundsDirection.Top ||
                line.Direction == AlignmentLength.BoundsDirection.Bottom)
            {
                p1 = BoardPoint(line.PointMin.X, line.Position);
                p2 = BoardPoint(line.PointMax.X, line.Position);

                //中间的横线
                dc.DrawLine(_pen, p1 + new Vector(0, mult), p2 + new Vector(0, mult));
                //横线左边的竖横线
                dc.DrawLine(_pen, p1 + new Vector(0, mult + mult), p1);
                //横线左边的斜的钩钩
                dc.DrawLine(_pen, p1 + new Vector(0, mult), p1 + new Vector(EndLength, mult + mult));
                //横线左边的直的钩钩
                dc.DrawLine(_pen, p1 + new Vector(0, mult), p1 + new Vector(EndLength, 0));

                //横线右边的竖横线
                dc.DrawLine(_pen, p2 + new Vector(0, mult + mult), p2);
                //横线右边的斜的钩钩
                dc.DrawLine(_pen, p2 + new Vector(0, mult), p2 + new Vector(-EndLength, mult + mult));
                //横线右边的直的钩钩
                dc.DrawLine(_pen, p2 + new Vector(0, mult), p2 + new Vector(-EndLength, 0));
            }
            else
            {
                // Left and Right markers draw the same shape turned on its side. The main line
                // sits at Position plus mult on X, and at each end the arrowhead strokes fan back
                // inward toward the other end.
                p1 = BoardPoint(line.Position, line.PointMin.Y);
                p2 = BoardPoint(line.Position, line.PointMax.Y);

                //中间的横线
                dc.DrawLine(_pen, p1 + new Vector(mult, 0), p2 + new Vector(mult, 0));
                //横线左边的竖横线
                dc.DrawLine(_pen, p1 + new Vector(mult + mult, 0), p1);
                //横线左边的斜的钩钩
                dc.DrawLine(_pen, p1 + new Vector(mult, 0), p1 + new Vector(mult + mult, EndLength));
                //横线左边的直的钩钩
                dc.DrawLine(_pen, p1 + new Vector(mult, 0), p1 + new Vector(0, EndLength));

                //横线右边的竖横线
                dc.DrawLine(_pen, p2 + new Vector(mult + mult, 0), p2);
                //横线右边的斜的钩钩
                dc.DrawLine(_pen, p2 + new Vector(mult, 0), p2 + new Vector(mult + mult, -EndLength));
                //横线右边的直的钩钩
                dc.DrawLine(_pen, p2 + new Vector(mult, 0), p2 + new Vector(0, -EndLength));
            }
        }
    }
}
