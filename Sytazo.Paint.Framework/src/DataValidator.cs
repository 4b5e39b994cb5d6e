/*
 * Checks that doubles and rectangles hold only finite numbers.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 通用数据验证器
    /// </summary>
    internal class DataValidator
    {
        /// <summary>
        /// 验证矩形
        /// </summary>
        internal static bool IsRectValid(Rect bounds)
        {
            // Rect.Empty fails here, since its position is positive infinity and its size negative
            // infinity; a NaN or infinite value in any one of the four fields rejects the whole
            // rectangle.
            if (IsDoubleValid(bounds.Width) && IsDoubleValid(bounds.Height) && IsDoubleValid(bounds.X) && IsDoubleValid(bounds.Y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 验证浮点数
        /// </summary>
        internal static bool IsDoubleValid(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return false;
            }
            return true;
        }
    }
}
