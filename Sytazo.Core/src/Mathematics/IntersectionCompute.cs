/*
 * Finds where a Line crosses a circle. The near-vertical and near-horizontal coefficient cases are
 * handled directly. Otherwise the line is substituted into the circle equation and the resulting
 * quadratic is solved with QuadraticEquation. Results come back as a two-element Point array, or
 * as null when the line's A and B are both near zero.
 */
using System;
using System.Windows;
using Sytazo.Mathematics;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 交点计算
    /// </summary>
    /// <remarks>相关类型的计算使用了 <see cref="Point"/> 和 <see cref="Rect"/>，这两个类型在非 Windows 的运行环境的 CLR 中不存在，因此这些类型都无法实现跨平台。这些类型也掺杂了视图，因此不应放在 Sytazo.Core 中实现。</remarks>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public static class IntersectionCompute
    {
        /// <summary>
        /// 线与圆的交点计算
        /// </summary>
        /// <param name="line">线实例</param>
        /// <param name="center">圆心坐标</param>
        /// <param name="radius">圆半径</param>
        public static Point[] LineAndCircle(Sytazo.Mathematics.Line line, Point center, double radius )
        {
            Func<double, bool> AreZero = @do => Nearly.Equals(@do, 0, 1E-05);

            double a = line.A;
            double b = line.B;
            double c = line.C;
            if ( AreZero(a) && AreZero(b) )
            {
                // 线无效。
                return null;
            }

            // With A near zero the line is y = -c / b, so x0 holds a y value. The x values are
            // center.X plus and minus sqrt(r^2 - (y - center.Y)^2). A line that misses the circle
            // makes the root NaN.
            if ( AreZero(a) && !AreZero(b) )
            {
                double x0 = -c / b;
                double x1 = center.X + Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x0 - center.Y, 2));
                double x2 = center.X - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x0 - center.Y, 2));
                return new Point[] { new Point(x1, x0), new Point(x2, x0) };
            }

            // Mirror case: x = -c / a is fixed and the two y values come from the circle.
            if ( AreZero(b) && !AreZero(a) )
            {
                double y0 = -c / a;
                double y1 = center.Y + Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(y0 - center.X, 2));
                double y2 = center.Y - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(y0 - center.X, 2));
                return new Point[] { new Point(y0, y1), new Point(y0, y2) };
            }

            // x^2 项系数。
            double quadraticCoefficient = 1 + ((a * a) / (b * b));

            // x项系数。
            double coefficient = ((2 * a * c) / (b * b)) + ((2 * a * center.Y) / b) - (2 * center.X);

            // 常数。
            double constant = ((c * c) / (b * b)) + ((2 * c * center.Y) / b) - (radius * radius) + (center.X * center.X) + (center.Y * center.Y);


            // The coefficients come from substituting y = (-c - a x) / b into (x - cx)^2 + (y -
            // cy)^2 = r^2 and multiplying out.
            var equation = new QuadraticEquation(quadraticCoefficient, coefficient, constant);

            // Indexing both roots requires Roots to hold two entries, which QuadraticEquation
            // gives only for a positive discriminant, that is, a line crossing the circle twice.
            // Each y is then recovered from the line equation.
            var roots = equation.Roots;
            var point1 = new Point(roots[0], (-c - a * roots[0]) / b);
            var point2 = new Point(roots[1], (-c - a * roots[1]) / b);

            return new Point[] { point1, point2 };
        }
    }
}
