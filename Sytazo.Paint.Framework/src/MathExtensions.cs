/*
 * Extension methods on WPF Rect for snapping to whole pixels, padding, and finding the bounding
 * box of a rotated rectangle.
 */
using System.Windows;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 用于和几何对象共用Math工具
    /// </summary>
    public static class MathExtensions
    {
        /// <summary>
        /// 平移到最近的整数边界，避免WPF软件准备导致的视觉模糊效果
        /// </summary>
        internal static Rect MoveToRound(this Rect bounds, bool shouldRoundSize = false)
        {
            // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4. The size is
            // kept unless shouldRoundSize is true, so the right edge may still fall between
            // pixels.
            var x = System.Math.Round(bounds.X);
            var y = System.Math.Round(bounds.Y);
            var width = shouldRoundSize ? System.Math.Round(bounds.Width) : bounds.Width;
            var height = shouldRoundSize ? System.Math.Round(bounds.Height) : bounds.Height;

            return new Rect(x, y, width, height);
        }
        public static Rect Expand(this Rect rect, double left, double top, double right, double bottom)
        {
            // Each side moves outward by its own amount, and negative amounts shrink it; a
            // resulting negative size makes Rect throw ArgumentException. Example: (10,10,100,50)
            // expanded by 5 on every side becomes (5,5,110,60).
            return new Rect(rect.Left - left, rect.Top - top, rect.Width + left + right, rect.Height + top + bottom);
        }

        /// <summary>
        /// 使用弧度单位的值进行旋转
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Rect Rotate(this Rect bounds, double angle)
        {
            // Rotates about the point that Geometry2D.Center returns for the bounds.
            return bounds.RotateAt(angle, Geometry2D.Center(bounds));
        }

        /// <summary>
        /// 以指定中心进行包围的旋转
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="angle">弧度</param>
        /// <param name="center"></param>
        /// <returns></returns>
        internal static Rect RotateAt(this Rect bounds, double angle, Point center)
        {
            // Starting from Rect.Empty, each Union with a rotated corner grows the box. The result
            // is the axis-aligned box around the four corners, not a rotated rectangle, and is
            // generally larger than the input.
            var result = Rect.Empty;

            // remember that +Y is down which causes angules to be reversed (+rad is clockwise motion)
            result.Union(Geometry2D.Rotate(bounds.TopLeft - center, -angle) + center);
            result.Union(Geometry2D.Rotate(bounds.TopRight - center, -angle) + center);
            result.Union(Geometry2D.Rotate(bounds.BottomRight - center, -angle) + center);
            result.Union(Geometry2D.Rotate(bounds.BottomLeft - center, -angle) + center);

            return result;
        }
    }
}
