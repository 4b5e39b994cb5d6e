/*
 * Rect helpers that grow a rectangle by per-side amounts and find the upright bounds of a
 * rectangle rotated about its centre.
 */
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics;
using Sytazo.Mathematics;

namespace Sytazo.Paint {
    /// <summary>
    ///     一些和数学相关的辅助类型和辅助方法。
    /// </summary>
    public static class MathExtensions {

        /// <summary>
        ///     根据原始点和所要变化的状态返回扩大的矩形。
        /// </summary>
        /// <param name="rect">原始点。</param>
        /// <param name="left">扩大的状态。</param>
        /// <param name="top">扩大的状态。</param>
        /// <param name="right">扩大的状态。</param>
        /// <param name="bottom">扩大的状态。</param>
        /// <returns>扩大的矩形。</returns>
        public static Rect Expand(this Rect rect, double left, double top, double right, double bottom) {
            // Each side moves outward by its own amount. Example: (10, 10, 100, 50) expanded by 5
            // on every side gives (5, 5, 110, 60). Negative amounts shrink it, and the Rect
            // constructor throws if width or height turns negative.
            return new Rect(rect.Left - left, rect.Top - top, rect.Width + left + right, rect.Height + top + bottom);
        }

        /// <summary>
        ///     根据给定度数获取旋转结果的包围矩形。
        /// </summary>
        /// <param name="bounds">原始包围矩形。</param>
        /// <param name="angle">旋转度数。</param>
        /// <returns>旋转结果的包围矩形。</returns>
        public static Rect Rotate(this Rect bounds, double angle) {
            // Each corner is shifted so the centre is the origin, rotated by the negated angle,
            // shifted back and unioned into Rect.Empty, giving the smallest upright rectangle
            // holding all four corners.
            var center = Geometry2D.Center(bounds);
            var rotatedBounds = Rect.Empty;
            rotatedBounds.Union(Geometry2D.Rotate(bounds.TopLeft - center, -angle)+center);
            rotatedBounds.Union(Geometry2D.Rotate(bounds.TopRight - center, -angle) + center);
            rotatedBounds.Union(Geometry2D.Rotate(bounds.BottomRight - center, -angle) + center);
            rotatedBounds.Union(Geometry2D.Rotate(bounds.BottomLeft - center, -angle) + center);
            return rotatedBounds;
        }
    }
}
