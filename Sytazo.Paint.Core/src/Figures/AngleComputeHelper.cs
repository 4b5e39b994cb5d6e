using System;

namespace Sytazo.Paint.Figures
{
    public static class AngleComputeHelper
    {
        /// <summary>
        /// 已知圆半径和弧长，计算弧所对的角度。
        /// </summary>
        /// <param name="circleRadius">圆半径。</param>
        /// <param name="arcLength">弧长。</param>
        /// <returns>弧所对的角度。</returns>
        public static double GetAngleWithArc(double circleRadius, double arcLength)
        {
            // l = r * 2 * pi * n / 360
            // 弧长 = 半径 * 2PI * 角度 / 360
            return (arcLength * 180) / (Math.PI * circleRadius);
        }
    }
}
