/*
 * Resolves the rectangle an element uses for alignment. Elements that implement IAlignmentBounds
 * supply their own rectangle, and any other element falls back to its transformed bounds.
 */
using System;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    internal static class AlignmentBoundsExtensions
    {
        internal static Rect GetTransformedAlignmentBounds([NotNull] this Element element)
        {
            var itf = element as IAlignmentBounds;
            if (!(element is IAlignmentBounds))
            {
                return element.TransformedBounds();
            }
            return itf.GetTransformedAlignmentBounds();
        }

        internal static Rect GetTransformedAlignmentBounds([NotNull] this IAlignmentBounds alignTarget)
        {
            if (alignTarget == null)
            {
                throw new ArgumentNullException("alignTarget");
            }
            // The interface overload accepts only objects that are also Elements and throws
            // ArgumentException for anything else before it delegates to GetAlignmentBounds.
            if (!(alignTarget is Element))
            {
                throw new ArgumentException(string.Format("{0} must be convertable to Element.", "alignTarget"),
                    "alignTarget");
            }

            return alignTarget.GetAlignmentBounds();
        }
    }
}
