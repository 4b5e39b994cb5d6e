/*
 * Tolerant equality for doubles, for WPF points, vectors, rectangles and sizes, and for Line. Each
 * overload compares components against a tolerance that defaults to 1E-5. The object overload is
 * marked obsolete as an error and hides the static object.Equals every class inherits. A call with
 * types not listed here therefore fails to compile instead of falling back to ordinary equality.
 */
using System;
using System.Windows;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 提供相似比较。
    /// </summary>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public static class Nearly
    {

        /// <summary>
        /// 非常近似于0，但是不等于0的值。
        /// </summary>
        internal const double AlmostZero = 1E-5;

        /// <summary>
        /// 比较制定的两个参数<paramref name="d1" />和<paramref name="d2" />是否数值相等。
        /// </summary>
        /// <param name="d1">待比较的第一个值。</param>
        /// <param name="d2">待比较的第二个值。</param>
        /// <param name="tolerance">两数值的差值的绝对值小于该值时，两者可被视为相等。该参数应当为一个大于0的数值。</param>
        public static bool Equals(double d1, double d2, double tolerance = 1E-5)
        {
            // The comparison is strict. With the default tolerance, 1 and 1.000005 are equal
            // (difference 5E-6), but 0 and 1E-5 are not. Any NaN argument gives false.
            return (Math.Abs(d1 - d2) < tolerance);
        }

        /// <summary>
        /// 比较制定的两个参数<paramref name="p1" />和<paramref name="p2" />相似比较。
        /// </summary>
        /// <param name="p1">待比较的第一个值。</param>
        /// <param name="p2">待比较的第二个值。</param>
        /// <param name="tolerance">两数值的差值的绝对值小于该值时，两者可被视为相等。该参数应当为一个大于0的数值。</param>
        public static bool Equals(Point p1, Point p2, double tolerance = 1E-5)
        {
            return Equals(p1.X, p2.X, tolerance) && Equals(p1.Y, p2.Y, tolerance);
        }

        /// <summary>
        /// 比较两个线性方程，用以判断两个线性方程是否为相同。
        /// </summary>
        /// <param name="tolerance">误差绝对值。</param>
        public static bool Equals(Line line1, Line line2, double tolerance = 1E-5)
        {
            // Line coefficients are normalized, so close A, B and C mean the two lines nearly
            // coincide.
            return Nearly.Equals(line1.A, line2.A, tolerance) && Nearly.Equals(line1.B, line2.B, tolerance) && Nearly.Equals(line1.C, line2.C, tolerance);
        }

        /// <summary>
        /// 比较两个向量是否相似。
        /// </summary>
        public static bool Equals(Vector v1, Vector v2, double tolerance = 1E-5)
        {
            return Nearly.Equals(v1.X, v2.X, tolerance) && Nearly.Equals(v1.Y, v2.Y, tolerance);
        }

        /// <summary>
        /// 比较两个矩形是否相似。
        /// </summary>
        public static bool Equals(Rect r1, Rect r2, double tolerance = 1E-5)
        {
            // Rect.Empty holds infinities, and infinity minus infinity is NaN, so two Rect.Empty
            // values compare unequal here.
            return Nearly.Equals(r1.Width, r2.Width, tolerance) && Nearly.Equals(r1.Height, r2.Height, tolerance)
                && Nearly.Equals(r1.X, r2.X, tolerance) && Nearly.Equals(r1.Y, r2.Y, tolerance);
        }

        /// <summary>
        /// 比较两个尺寸是否相似。
        /// </summary>
        public static bool Equals(Size size1, Size size2, double tolerance = 1E-5)
        {
            return Nearly.Equals(size1.Width, size2.Width, tolerance) && Nearly.Equals(size1.Height, size2.Height, tolerance);
        }
      
        /// <summary>
        /// 比较两个不支持的类型。
        /// </summary>
        /// <exception cref="NotSupportedException"> Nearly不支持两个类型的相似比较。 </exception>
        [Obsolete("Nearly doesn't support comparision of these types.", true)]
        public static bool Equals(object obj1, object obj2)
        {
            // 明确强调两个类型不支持相似比较的合同接口。
            throw new NotSupportedException(string.Format("Nearly doesn't support comparision between {0} and {1}", obj1?.GetType(), obj2?.GetType()));
        }
    }
}
