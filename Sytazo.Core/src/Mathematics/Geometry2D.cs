/*
 * Static helpers for 2D geometry on WPF's Point, Vector, Rect and Size: angle conversion, unit
 * vectors, unions, midpoints, and fitting or aligning one rectangle against another. Rect and Size
 * are structs, so the extension methods change a copy of their argument and return it, leaving the
 * caller's value untouched. FillInto, AlignTo and the UniformSet methods first check their inputs
 * with Finite and throw ArgumentException on NaN, infinity or Rect.Empty. FillInto only validates
 * and then dispatches to one of two private fitting routines, and the three-argument AlignTo
 * chains the two single-axis overloads.
 */
using System.Windows;

namespace Sytazo.Mathematics
{
    /// <summary>
    /// 二维几何的计算。
    /// </summary>
    /// <remarks>相关类型的计算使用了 <see cref="Point"/> 和 <see cref="Rect"/>，这两个类型在非 Windows 的运行环境的 CLR 中不存在，因此这些类型都无法实现跨平台。这些类型也掺杂了视图，因此不应放在 Sytazo.Core 中实现。</remarks>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public static class Geometry2D
    {
        /// <summary>
        /// 将向量旋转指定角度。
        /// </summary>
        /// <param name="vector"> 内容可以是一个单位向量或非单位向量（后者指模不为1的向量）。如果是非单位向量，则输出向量的长度与输入向量的长度相同，因此保证了输出向量和输入向量是相同模长的向量。 </param>
        /// <param name="angleInDegree"> 从因变量坐标轴的正半轴开始，逆时针方向旋转的角度值。正值则逆时针方向旋转，负值则顺时针方向旋转。 </param>
        /// <returns> 输出向量。如果 <paramref name="vector"/> 是零向量，则输出该零向量。 </returns>
        public static Vector Rotate(Vector vector, double angleInDegree)
        {
            // 记录输入向量的模。
            double length = vector.Length;

            // 特殊值。
            if (length.Equals(0d))
            {
                // 零向量直接返回。
                return vector;
            }

            // 以零向量为起点，计算向量与指向x轴正方向向量的夹角，根据向量在第几象限的不同这个角度可以小于180°或等大于180°。无论向量在哪个象限都以该夹角相加角度值变换。
            double angle = Vector.AngleBetween(vector, new Vector(1d, 0d)) + angleInDegree;
            // 用如上计算得到的最终角度值（可能会大于360°，也可能会小于-360°，但UnitVecor方法可以计算）计算一个单位向量，然后将单位向量乘以原向量的模，最后返回得到的向量。
            return (length * UnitVecor(angle));
        }

        /// <summary>
        /// 将用度量角度转变为弧度度量的角度。
        /// </summary>
        /// <param name="angleInDegrees"> 角度值用度量表示。随后的数学运算使用的是以弧度为度量的角度值，因此需要使用本方法将用度量表示的角度转变为以弧度为度量的角度值。 </param>
        /// <returns> 以弧度为度量的角度值。 </returns>
        public static double AngleInDegreesToRadians(double angleInDegrees)
        {
            // Example: 90 degrees gives 90 / 180 * PI = PI/2. The input is not reduced to a range,
            // so 540 gives 3 * PI.
            return (angleInDegrees / 180d * System.Math.PI);
        }
        /// <summary>
        /// 将用弧度度量的角度转变为用度量表示的角度。
        /// </summary>
        /// <param name="angleInDegrees"> 角度值以弧度为度量。 </param>
        /// <returns> 角度值以度量为度量。 </returns>
        public static double AngleInRadiansToDegrees(double angleInDegrees)
        {
            // Example: PI/4 gives 45; no range reduction is done.
            return (angleInDegrees / System.Math.PI * 180d);
        }

        /// <summary>
        /// 计算指定角度方向的单位向量。
        /// </summary>
        /// <param name="angleInDegrees"> 从因变量坐标轴的正半轴开始，逆时针方向旋转的角度值。正值则逆时针方向旋转，负值则顺时针方向旋转。 </param>
        /// <returns> 单位向量。 </returns>
        public static Vector UnitVecor(double angleInDegrees)
        {
            double angle = AngleInDegreesToRadians(angleInDegrees);
            // The sine is negated, so positive angles turn toward negative y, which points up in
            // WPF's y-down coordinates: 90 gives (0, -1) and 180 gives (-1, 0), up to rounding.
            // Rotate relies on this. Rotating (0, -2) by 90 takes AngleBetween's 90, adds 90 to
            // get 180, and returns 2 * (-1, 0) = (-2, 0).
            return (new Vector(System.Math.Cos(angle), -System.Math.Sin(angle)));
        }

        /// <summary>
        /// 获得一组点的并集矩形。
        /// </summary>
        public static Rect UnionRect(System.Collections.Generic.IEnumerable<Point> points)
        {
            // Null is rejected up front. An empty sequence is not an error and returns Rect.Empty.
            if (points == null)
            {
                throw new System.ArgumentNullException(nameof(points));
            }

            // Rect.Empty is the neutral start: the first Union with a point turns it into a
            // zero-size rectangle at that point, and later points grow it.
            Rect rect = Rect.Empty;
            foreach (Point point in points)
            {
                rect.Union(point);
            }
            return rect;
        }

        /// <summary>
        /// 获得一组矩形的并集矩形。
        /// </summary>
        public static Rect UnionRect(System.Collections.Generic.IEnumerable<Rect> rects)
        {
            if (rects == null)
            {
                throw new System.ArgumentNullException(nameof(rects));
            }

            // Starting from Rect.Empty makes the first Union adopt the first rectangle; any
            // Rect.Empty entries in the sequence add nothing.
            Rect rect = Rect.Empty;
            foreach (Rect otherRect in rects)
            {
                rect.Union(otherRect);
            }
            return rect;
        }

        /// <summary>
        /// 获得两个点的中点。
        /// </summary>
        public static Point Midpoint(Point point1, Point point2)
        {
            // Example: (0, 0) and (4, 2) give (2, 1).
            return new Point((point1.X + point2.X) / 2d, (point1.Y + point2.Y) / 2d);
        }

        /// <summary>
        /// 获得矩形的中心点。
        /// </summary>
        public static Point Center(this Rect rect)
        {
            return Midpoint(rect.TopLeft, rect.BottomRight);
        }

        /// <summary>
        /// 以使得内部矩形尽量填充外部矩形为基本思想，在外部矩形内调整内部矩形的位置和大小。
        /// </summary>
        /// <param name="innerRect"> 尝试调整位置和大小的矩形。 </param>
        /// <param name="outerRect"> 用于参照的矩形。调整内部矩形的位置和大小而产生的矩形必定在此矩形范围内。 </param>
        public static Rect FillInto(this Rect innerRect, Rect outerRect, RectStretch stretch = RectStretch.Uniform)
        {
            // Only the size of innerRect is validated. Its position is ignored, because both
            // fitting routines recompute X and Y from outerRect. Rect.Empty fails here too, since
            // its width and height are negative infinity.
            if (!Finite.IsFinite(innerRect.Size))
            {
                throw new System.ArgumentException("innerRect 包含无效的宽高值", nameof(innerRect));
            }
            // A single zero side is accepted and yields a zero-thickness result. Only both sides
            // zero is rejected, since no aspect ratio exists then.
            if (innerRect.Width.Equals(0d))
            {
                if (innerRect.Height.Equals(0d))
                {
                    throw new System.ArgumentException("innerRect 宽高不能都为0", nameof(innerRect));
                }
            }
            // outerRect is checked in full, position included, because it supplies the centre of
            // the result.
            if (!Finite.IsFinite(outerRect))
            {
                throw new System.ArgumentException("outerRect 包含无效值", nameof(outerRect));
            }

            // Any stretch value other than Uniform or UniformToFill reaches the default branch and
            // throws NotImplementedException.
            switch (stretch)
            {
                case RectStretch.Uniform:
                    return innerRect.FillIntoByUniform(outerRect);

                case RectStretch.UniformToFill:
                    return innerRect.FillIntoByUniformToFill(outerRect);

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// 在横轴方向对齐矩形。
        /// </summary>
        /// <param name="rect"> 尝试执行对齐的矩形。 </param>
        /// <param name="alignedRect"> 用于参照以执行对齐的矩形。该矩形自身不会产生变化。 </param>
        /// <param name="horizontalAlignment"> 在横轴方向的对齐方式。 </param>
        public static Rect AlignTo(this Rect rect, Rect alignedRect, RectHorizontalAlignment horizontalAlignment)
        {
            // Only the size of rect is checked, since its X is overwritten. This also rejects
            // Rect.Empty, whose X setter would otherwise throw.
            if (!Finite.IsFinite(rect.Size))
            {
                throw new System.ArgumentException("innerRect 包含无效值", nameof(rect));
            }
            if (!Finite.IsFinite(alignedRect))
            {
                throw new System.ArgumentException("outerRect 包含无效值", nameof(alignedRect));
            }

            // Only X changes; Y and the size stay as passed. Example: with alignedRect X = 10,
            // Width = 100 and rect Width = 40, Left gives X = 10, Center gives 40 and Right gives
            // 70. A rect wider than alignedRect ends up left of alignedRect.X for Center and
            // Right.
            switch (horizontalAlignment)
            {
                case RectHorizontalAlignment.Left:
                    rect.X = alignedRect.X;
                    return rect;

                case RectHorizontalAlignment.Center:
                    rect.X = alignedRect.X + (alignedRect.Width - rect.Width) / 2d;
                    return rect;

                case RectHorizontalAlignment.Right:
                    rect.X = alignedRect.X + (alignedRect.Width - rect.Width);
                    return rect;

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// 在纵轴方向对齐矩形。
        /// </summary>
        /// <param name="rect"> 尝试执行对齐的矩形。 </param>
        /// <param name="alignedRect"> 用于参照以执行对齐的矩形。该矩形自身不会产生变化。 </param>
        /// <param name="verticalAlignment"> 在纵轴方向的对齐方式。 </param>
        public static Rect AlignTo(this Rect rect, Rect alignedRect, RectVerticalAlignment verticalAlignment)
        {
            if (!Finite.IsFinite(rect.Size))
            {
                throw new System.ArgumentException("innerRect 包含无效值", nameof(rect));
            }
            if (!Finite.IsFinite(alignedRect))
            {
                throw new System.ArgumentException("outerRect 包含无效值", nameof(alignedRect));
            }

            // Same rules as the horizontal overload, applied on the Y axis. Example: with
            // alignedRect Y = 0, Height = 50 and rect Height = 20, Top gives 0, Center gives 15
            // and Bottom gives 30.
            switch (verticalAlignment)
            {
                case RectVerticalAlignment.Top:
                    rect.Y = alignedRect.Y;
                    return rect;

                case RectVerticalAlignment.Center:
                    rect.Y = alignedRect.Y + (alignedRect.Height - rect.Height) / 2d;
                    return rect;

                case RectVerticalAlignment.Bottom:
                    rect.Y = alignedRect.Y + (alignedRect.Height - rect.Height);
                    return rect;

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// 按照指定的对齐设置对齐矩形。
        /// </summary>
        /// <param name="rect"> 尝试执行对齐的矩形。 </param>
        /// <param name="alignedRect"> 用于参照以执行对齐的矩形。该矩形自身不会产生变化。 </param>
        public static Rect AlignTo(this Rect rect, Rect alignedRect, AlignmentSettings alignment)
        {
            if (!Finite.IsFinite(rect.Size))
            {
                throw new System.ArgumentException("innerRect 包含无效值", nameof(rect));
            }
            if (!Finite.IsFinite(alignedRect))
            {
                throw new System.ArgumentException("outerRect 包含无效值", nameof(alignedRect));
            }

            // The horizontal pass changes only X and the vertical pass only Y, so the order of the
            // two calls does not affect the result.
            return rect.AlignTo(alignedRect, alignment.HorizontalAlignment).AlignTo(alignedRect, alignment.VerticalAlignment);
        }

        /// <summary>
        /// 等比例调整 <paramref name="size"/> 的宽高，使得 <paramref name="size"/> 的 <see cref="Size.Width"/> 符合相等。 
        /// </summary>
        public static Size UniformSetWidth(this Size size, double width)
        {
            if (!Finite.IsFinite(size))
            {
                throw new System.ArgumentException("size值无效。", nameof(size));
            }
            if (!Finite.IsFinite(width))
            {
                throw new System.ArgumentException("width值无效。", nameof(width));
            }

            // The height is scaled by the same factor as the width. Example: 200 by 100 with width
            // 50 gives 50 / 200 * 100 = 25. A current width of 0 makes the division yield infinity
            // or NaN.
            double height = width / size.Width * size.Height;
            // The new height is computed before Width is overwritten, because it needs the
            // original ratio. WPF's Size setters throw ArgumentException on negative values, so a
            // negative width fails here.
            size.Width = width;
            size.Height = height;
            return size;
        }

        /// <summary>
        /// 等比例调整 <paramref name="rect"/> 的宽高，使得 <paramref name="rect"/> 的 <see cref="Rect.Width"/> 符合相等。 
        /// </summary>
        public static Rect UniformSetWidth(this Rect rect, double width)
        {
            if (!Finite.IsFinite(rect.Size))
            {
                throw new System.ArgumentException("rect值无效。", nameof(rect));
            }
            if (!Finite.IsFinite(width))
            {
                throw new System.ArgumentException("width值无效。", nameof(width));
            }

            // Same scaling as the Size overload. X and Y are kept, so the rectangle grows or
            // shrinks from its top-left corner.
            double height = width / rect.Width * rect.Height;
            rect.Width = width;
            rect.Height = height;
            return rect;
        }

        /// <summary>
        /// 等比例调整 <paramref name="size"/> 的宽高，使得 <paramref name="size"/> 的 <see cref="Size.Height"/> 符合相等。 
        /// </summary>
        public static Size UniformSetHeight(this Size size, double height)
        {
            if (!Finite.IsFinite(size))
            {
                throw new System.ArgumentException("size值无效。", nameof(size));
            }
            if (!Finite.IsFinite(height))
            {
                throw new System.ArgumentException("height值无效。", nameof(height));
            }

            // The width follows the height by the original ratio. Example: 200 by 100 with height
            // 50 gives 50 / 100 * 200 = 100.
            double width = height / size.Height * size.Width;
            size.Width = width;
            size.Height = height;
            return size;
        }

        /// <summary>
        /// 等比例调整 <paramref name="rect"/> 的宽高，使得 <paramref name="rect"/> 的 <see cref="Rect.Height"/> 符合相等。 
        /// </summary>
        public static Rect UniformSetHeight(this Rect rect, double height)
        {
            if (!Finite.IsFinite(rect.Size))
            {
                throw new System.ArgumentException("rect值无效。", nameof(rect));
            }
            if (!Finite.IsFinite(height))
            {
                throw new System.ArgumentException("height值无效。", nameof(height));
            }

            double width = height / rect.Height * rect.Width;
            rect.Width = width;
            rect.Height = height;
            return rect;
        }

        #region public static Rect FillInto(this Rect innerRect, Rect outerRect, RectStretch stretch) 使用的私有方法

        /// <summary>
        /// 以等比例缩放矩形，使其完整放入外部矩形。
        /// </summary>
        private static Rect FillIntoByUniform(this Rect innerRect, Rect outerRect)
        {
            // Compares width / height ratios. A zero inner height makes the left side positive
            // infinity, so the shape counts as wider. A zero inner width gives 0 and takes the
            // other branch. Either way the zero side stays zero after scaling.
            bool innerRectIsWiderThanOuterRect = innerRect.Width / innerRect.Height > outerRect.Width / outerRect.Height;

            // Example: inner 200 by 100 (ratio 2) in outer 100 by 100 (ratio 1) is wider. Its
            // height becomes 100 / 200 * 100 = 50 and its width 100, so it touches the outer left
            // and right edges.
            if (innerRectIsWiderThanOuterRect)
            {
                // innerRect 相对比较"宽"，需要使得innerRect的宽=outterRect的宽。

                innerRect.Height = innerRect.Height / innerRect.Width * outerRect.Width;
                // Width is set only after the line above has used the old width. Swapping the two
                // lines would leave the height unchanged.
                innerRect.Width = outerRect.Width;
            }
            else
            {
                // innerRect 相对比较"高"，需要使得innerRect的高=outterRect的高。

                innerRect.Width = innerRect.Width / innerRect.Height * outerRect.Height;
                innerRect.Height = outerRect.Height;
            }


            // 已完成内部矩形的尺寸调整，现在开始处理位置的调整。
            innerRect.X = outerRect.X + outerRect.Width / 2 - innerRect.Width / 2;
            // Both coordinates centre the scaled rectangle on outerRect. In the 200 by 100 example
            // with outer at (0, 0), X = 0 + 50 - 50 = 0 and Y = 0 + 50 - 25 = 25.
            innerRect.Y = outerRect.Y + outerRect.Height / 2 - innerRect.Height / 2;

            return innerRect;
        }

        /// <summary>
        /// 以等比例填满外部矩形的方式缩放矩形。
        /// </summary>
        private static Rect FillIntoByUniformToFill(this Rect innerRect, Rect outerRect)
        {
            bool innerRectIsWiderThanOuterRect = innerRect.Width / innerRect.Height > outerRect.Width / outerRect.Height;

            // A zero side cannot be scaled to cover outerRect, so the shape is fitted as in Uniform.
            if (innerRect.Width.Equals(0d) || innerRect.Height.Equals(0d))
            {
                return innerRect.FillIntoByUniform(outerRect);
            }

            // The branches are swapped relative to the Uniform routine: the wider shape takes the
            // outer height, so it covers outerRect and overflows it sideways. Example: inner 200
            // by 100 in outer 100 by 100 becomes 200 by 100.
            if (innerRectIsWiderThanOuterRect)
            {
                // innerRect 相对比较"宽"，需要使得innerRect的高=outterRect的高。

                innerRect.Width = innerRect.Width / innerRect.Height * outerRect.Height;
                innerRect.Height = outerRect.Height;
            }
            else
            {
                // innerRect 相对比较"高"，需要使得innerRect的宽=outterRect的宽。

                innerRect.Height = innerRect.Height / innerRect.Width * outerRect.Width;
                innerRect.Width = outerRect.Width;
            }


            // 已完成内部矩形的尺寸调整，现在开始处理位置的调整。
            innerRect.X = outerRect.X + outerRect.Width / 2 - innerRect.Width / 2;
            // Centring an oversized result places it before outerRect's origin. The 200 by 100
            // example at outer (0, 0) gets X = 0 + 50 - 100 = -50 and Y = 0.
            innerRect.Y = outerRect.Y + outerRect.Height / 2 - innerRect.Height / 2;

            return innerRect;
        }

        #endregion
    }
}
