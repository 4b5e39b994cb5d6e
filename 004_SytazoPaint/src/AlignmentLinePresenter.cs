/*
 * Draws a guide line for an AlignmentLine at its Position, spanning PointMin to PointMax along the
 * line's own axis.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示基准线的绘制接口。
    /// </summary>
    public sealed class AlignmentLinePresenter : AlignmentPresenter<AlignmentLine>
    {
        private const double LineOutOffset = 5;

        private readonly Pen _pen = new Pen(new SolidColorBrush(Color.FromRgb(121, 172, 46)), 1);

        protected override void OnRender(DrawingContext dc, AlignmentLine line)
        {
            if (line.Orientation == Orientation.Horizontal)
            {
                // The 5-unit extension is added after BoardPoint, so it is measured in board
                // units. With identity mapping, a horizontal line from x 10 to 40 is drawn from 5
                // to 45.
                dc.DrawLine(_pen, BoardPoint(line.PointMin.X, line.Position) + new Vector(-LineOutOffset, 0),
                    BoardPoint(line.PointMax.X, line.Position) + new Vector(LineOutOffset, 0));
            }
            else
            {
                dc.DrawLine(_pen, BoardPoint(line.Position, line.PointMin.Y) + new Vector(0, -LineOutOffset),
                    BoardPoint(line.Position, line.PointMax.Y) + new Vector(0, LineOutOffset));
            }
        }
    }
}
