/*
 * Draws a line as separate short dashes. Each dash is Thickness long with a gap three times that,
 * and the dashes are laid from the leftmost end toward the other end.
 */
using Sytazo.Paint.Core_.Extentsions_;
using Sytazo.Windows.Storage;
using System;
using System.Windows.Media;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 带方向虚线
    /// </summary>
    [SavableTypeExport("DottedLine", "DottedLineFigure")]
    public class DottedLineFigure : LineFigureBase
    {
        /// <summary>
        /// 带方向虚线
        /// </summary>
        public DottedLineFigure()
            : base(2)
        {

        }

        /// <summary>
        /// 绘制图形
        /// </summary>
        /// <param name="context">绘图上下文</param>
        protected override void DrawGeometry(StreamGeometryContext context)
        {
            // The swap writes back to StartPoint and EndPoint, so after a draw the stored ends are
            // ordered left to right.
            if (EndPoint.X < StartPoint.X)
            {
                var tmp = EndPoint;
                EndPoint = StartPoint;
                StartPoint = tmp;
            }

            double lineDelta = Thickness;
            double skipDelta = Thickness * 3;

            // One dash plus one gap spans four thicknesses. With Thickness 2 and a length of 40,
            // count is 5, and because the loop compares an int against that double it draws dashes
            // for i from 0 to 5.
            double count = (StartPoint - EndPoint).Length / (lineDelta + skipDelta);

            double angle = Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);

            double lineDeltaX = lineDelta * Math.Cos(angle);
            double skipDeltaX = skipDelta * Math.Cos(angle);

            double lineDeltaY = lineDelta * Math.Sin(angle);
            double skipDeltaY = skipDelta * Math.Sin(angle);

            for (int i = 0; i <= count; i++)
            {
                var firstPoint = new SlidePoint(StartPoint.X + lineDeltaX * i + skipDeltaX * i, StartPoint.Y + lineDeltaY * i + skipDeltaY * i);
                var secondPoint = new SlidePoint(firstPoint.X + lineDeltaX, firstPoint.Y + lineDeltaY);

                // Each dash is its own figure, started unfilled and not closed, so no stroke joins
                // one dash to the next.
                context.BeginFigure(firstPoint, true, false);
                context.LineTo(secondPoint, true, true);
            }
        }
    }
}
