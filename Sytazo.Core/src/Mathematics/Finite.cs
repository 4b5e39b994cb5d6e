/*
 * Reports whether doubles, and the points, rectangles and sizes built from them, are free of NaN
 * and infinity; the geometry methods call these checks to reject unusable input before computing.
 */
using System;
using System.Windows;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 提供有限性判断。
    /// </summary>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public static class Finite
    {
        /// <summary>
        /// 获取指定的实例是否为有限的数值。
        /// </summary>
        public static bool IsFinite(double d)
        {
            return !double.IsInfinity(d) && !double.IsNaN(d);
        }

        /// <summary>
        /// 获取指定的实例是否为有限的数值。
        /// </summary>
        public static bool IsFinite(Point point)
        {
            return (IsFinite(point.X) && IsFinite(point.Y));
        }

        /// <summary>
        /// 获取指定的实例是否为有限的数值。
        /// </summary>
        public static bool IsFinite(Rect rect)
        {
            // Rect.Empty has positive-infinity X and Y, so its TopLeft fails and it is reported as
            // not finite.
            return (IsFinite(rect.TopLeft) && IsFinite(rect.BottomRight));
        }

        /// <summary>
        /// 获取指定的实例是否为有限的数值。
        /// </summary>
        public static bool IsFinite(Size size)
        {
            return IsFinite(size.Width) && IsFinite(size.Height);
        }
    }
}
