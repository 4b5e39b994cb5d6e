/*
 * Moves a drag end point so the dragged vector has equal horizontal and vertical extents, then
 * scales that vector by a factor taken from the height-to-width ratio.
 */
using System;

namespace Sytazo.Paint.Figures
{
    public static class FigurePointHelper
    {
        /// <summary>
        /// 根据 <paramref name="heightToWidthRatio"/> 的值，约束拖动的点在长宽相等区域内移动。
        /// </summary>
        /// <param name="startPoint">拖动起始点。</param>
        /// <param name="endPoint">拖动终点。</param>
        /// <param name="heightToWidthRatio">高宽比。</param>
        public static void ConfineSquareBounds(SlidePoint startPoint, ref SlidePoint endPoint, double heightToWidthRatio)
        {
            if (double.IsNaN(heightToWidthRatio))
            {
                heightToWidthRatio = 1;
            }

            // The longer axis sets the length and the shorter axis keeps only its sign. With ratio
            // 1, start (0,0) and end (3,5) give (5,5); with ratio 0.5 the factor 2 gives (10,10).
            // A zero component takes the positive direction, and a NaN ratio counts as 1.
            SlideVector vector = endPoint - startPoint;

            double xValue = Math.Abs(vector.X);
            double yValue = Math.Abs(vector.Y);
            double xFactorOfY;
            if (xValue < yValue) // 水平拖动距离较小，以垂直方向为基准。
            {
                xFactorOfY = heightToWidthRatio > 1 ? 1 : 1 / heightToWidthRatio;
                vector.X = xValue > 0 ? vector.X / xValue * yValue : yValue;
            }
            else  // 垂直拖动距离较小，以水平方向为基准。
            {
                xFactorOfY = heightToWidthRatio < 1 ? 1 : 1 / heightToWidthRatio;
                vector.Y = yValue > 0 ? vector.Y / yValue * xValue : xValue;
            }
            endPoint = startPoint + vector * xFactorOfY;
        }
    }
}
