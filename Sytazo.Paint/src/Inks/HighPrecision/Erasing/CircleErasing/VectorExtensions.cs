/*
 * Extension methods that divide a vector's Y (GetCos) or X (GetSin) component by its length; a
 * zero-length vector yields NaN.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing
{
    /// <summary>
    /// 表示 Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing.VectorExtensions。
    /// </summary>
    internal static class VectorExtensions
    {
        /// <summary>
        /// 从一个向量内求该向量与已知坐标的夹角的余弦值。
        /// </summary>
        public static Double GetCos(this Vector vector)
        {
            // For (3,4) this gives 4 / 5 = 0.8.
            return vector.Y / vector.Length;
        }

        /// <summary>
        /// 从一个向量内求该向量与已知坐标的夹角的正弦值。
        /// </summary>
        public static Double GetSin(this Vector vector)
        {
            return vector.X / vector.Length;
        }
    }
}
