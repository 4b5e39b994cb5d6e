/*
 * Supplies small geometry helpers with coarse, fixed tolerances: clamping a size to non-negative
 * values, and comparing vectors and doubles as equal when they differ by less than a set amount.
 * The tolerances are absolute, so they do not scale with the size of the values.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Selectors
{
    static class DoubleUtils
    {
        /// <summary>
        /// 创建一个新的，width和height均不小于0的Size
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        internal static Size NewPositiveSize(double width, double height)
        {
            // WPF's Size throws on negative dimensions, so each negative value is clamped to 0
            // first. For example, (−3, 5) becomes Size(0, 5).
            if (width < 0)
            {
                width = 0;
            }
            if (height < 0)
            {
                height = 0;
            }
            return new Size(width, height);
        }

        #region Equals

        internal static bool VectorIsZero(this Vector value)
        {
            return value.VectorEquals(new Vector());
        }

        internal static bool VectorEquals(this Vector left, Vector right)
        {
            // Each axis must differ by less than 0.99. So (0.5, −0.9) counts as zero, but (1, 0)
            // does not.
            return Math.Abs(left.X - right.X) < 0.99 && Math.Abs(left.Y - right.Y) < 0.99;
        }

        internal static bool DoubleEquals(double left, double right)
        {
            // 10.0 and 10.15 count as equal; 10.0 and 10.2 do not.
            return Math.Abs(left - right) < 0.2;
        }
        #endregion

        #region Double Are Close
        internal static bool LowerOrEqual(double left, double right)
        {
            // True when left is smaller or within 0.2, so LowerOrEqual(5.1, 5.0) is true.
            return left < right || DoubleEquals(left, right);
        }
        #endregion
    }
}
