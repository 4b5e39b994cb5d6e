/*
 * Finds the alignment rectangle of an element. An element that implements IAlignmentBounds
 * supplies its own bounds. Any other element falls back to the external bounds of its outline.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using System;
using System.Windows;

namespace Sytazo.Paint.Features
{
    internal static class AlignmentBoundsExtensions
    {
        /// <summary>
        /// 获取当前 <see cref="Element"/> 对齐区域。
        /// </summary>
        internal static Rect GetTransformedAlignmentBounds([NotNull] this Element element)
        {
            if (element is IAlignmentBounds bounds)
            {
                return bounds.GetTransformedAlignmentBounds();
            }
            else
            {
                return element.Outline.GetExternalBounds(false);
            }
        }

        /// <summary>
        /// 获取当前 <see cref="Element"/> 对齐区域。
        /// </summary>
        internal static Rect GetTransformedAlignmentBounds([NotNull] this IAlignmentBounds alignTarget)
        {
            // A null target is rejected at once, before the type test below.
            if (alignTarget is null)
            {
                throw new ArgumentNullException(nameof(alignTarget));
            }

            // The target must also be an Element. When it is, the result is its own
            // GetAlignmentBounds value.
            if (alignTarget is Element element)
            {
                return alignTarget.GetAlignmentBounds();
            }

            // Any IAlignmentBounds that is not an Element ends here with an ArgumentException.
            throw new ArgumentException($"{nameof(alignTarget)} must be convertable to {nameof(Element)}.", nameof(alignTarget));
        }
    }
}
