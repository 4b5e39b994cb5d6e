/*
 * Bound and movement helpers for Element. The obsolete bound members only forward to
 * Outline.GetExternalBounds, either for one element or as a union over a set. TransformedRotation
 * adds the element's stored rotation to the angle of its render transform. MoveElements shifts
 * each element's bounds by an offset converted through the board content scale.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework {
    public static class ElementBoundsExtensions {
        /// <summary>
        /// 获取指定的元素集的具有变换属性的外边界。
        /// </summary>
        /// <param name="elements">
        /// 需要获取的元素集。
        /// </param>
        /// <returns>
        /// 外边界。
        /// </returns>
        [Obsolete("请使用 elements.GetOutlineExternalBounds 代替"), EditorBrowsable(EditorBrowsableState.Never)]
        public static Rect TransformedBounds(
            [NotNull] this IEnumerable<Element> elements) {
            if (elements == null) {
                throw new ArgumentNullException("elements");
            }

            // Starting from Rect.Empty makes an empty set return Rect.Empty, and the first Union
            // simply takes that element's bounds.
            var rect = Rect.Empty;

            foreach (var element in elements) {
                rect.Union(element.TransformedBounds());
            }

            return rect;
        }

        /// <summary>
        /// 获取指定的元素的具有变换属性的 Sytazo.Paint.Framework.Bounds。
        /// </summary>
        /// <param name="element">
        /// 需要获取的元素。
        /// </param>
        /// <returns>
        /// 变换矩形。
        /// </returns>
        [Obsolete("请使用 element.Outline.GetExternalBounds 代替"), EditorBrowsable(EditorBrowsableState.Never)]
        public static Rect TransformedBounds(
            [NotNull] this Element element) {
            return element.Outline.GetExternalBounds(true);
        }

        /// <summary>
        /// 获取指定的元素集的刚性外接矩形。
        /// </summary>
        /// <param name="elements">
        /// 需要获取外接矩形的元素集。
        /// </param>
        /// <returns>
        /// Rect。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="elements"/> 为 null。
        /// </exception>
        [Obsolete("请使用 IEnumerable<Element>.GetOutlineExternalBounds 替代。"), EditorBrowsable(EditorBrowsableState.Never)]
        public static Rect RigidExternalBounds([NotNull] this IEnumerable<Element> elements) {
            if (elements == null) {
                throw new ArgumentNullException("elements");
            }
            return elements.GetOutlineExternalBounds(true);
        }

        /// <summary>
        /// 获取指定的元素的效果解除后的刚性外接矩形。
        /// </summary>
        /// <param name="element">
        /// 需要获取刚性外矩形的元素。
        /// </param>
        /// <returns>
        /// Rect。
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="element"/> 为 null。
        /// </exception>
        [Obsolete("请使用 Element.Outline.GetExternalBounds 替代。"), EditorBrowsable(EditorBrowsableState.Never)]
        public static Rect RigidExternalBounds([NotNull] this Element element) {
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            return element.Outline.GetExternalBounds(true);
        }

        public static double TransformedRotation(this Element element) {
            // Normalizes into [0, 360). For example, 350 + 30 gives 380 % 360 = 20, and -30 gives
            // -30 % 360 = -30, then +360 = 330, then % 360 = 330; the extra +360 handles C#'s
            // negative remainder.
            return ((element.Rotation + GetAngle(element.RenderTransform.Value)) % 360 + 360) % 360;
        }

        /// <summary>
        /// Measures where the matrix sends the downward unit vector (0, 1). Matrix.Transform on a
        /// Vector ignores translation, so only rotation, scale and skew count, and AngleBetween
        /// returns signed degrees between -180 and 180.
        /// </summary>
        private static double GetAngle(Matrix matrix) {
            Vector vectorBefore = new Vector(0, 1);
            Vector vectorAfter = matrix.Transform(new Vector(0, 1));
            return Vector.AngleBetween(vectorBefore, vectorAfter);
        }

        /// <summary>
        /// 移动元素集，使元素集按照 <paramref name="offset"/> 指定的物理偏移量进行偏移。
        /// <para>
        /// 值得注意的是，该方法没有多余的逻辑，该函数仅仅是想通过元素属性进行修改，并不会触发相应的变换事件。
        /// </para>
        /// </summary>
        /// <param name="elements">需要进行偏移的图形集。</param>
        /// <param name="offset">按照变换坐标系，所需要偏移的尺寸。</param>
        public static void MoveElements(this IEnumerable<Element> elements, Vector offset)
        {
            // Arrays and lists are used as they are; other sequences are materialized once, so
            // Any, First and the loop do not enumerate them again.
            var transformed = elements as Element[] ?? elements as IList<Element> ?? elements.ToArray();
            if (transformed.Any())
            {
                // The first element's content scale is read once and applied to every element in
                // the set.
                var scale = Board.GetContentScale(transformed.First());
                // A zero or negative scale leaves everything unmoved, which also keeps the
                // division below from dividing by zero.
                if (scale <= 0)
                {
                    return;
                }

                // Converts the physical offset into element coordinates: offset (20, 10) with
                // scale 2 becomes (10, 5).
                var realToTransform = new Vector(offset.X / scale, offset.Y / scale);

                foreach (var element in transformed)
                {
                    // Rect is a struct, so the copy is offset and then assigned back; offsetting
                    // the copy alone would not change the element.
                    var bounds = element.Bounds;
                    bounds.Offset(realToTransform);
                    element.Bounds = bounds;
                }
            }
        }
    }
}
