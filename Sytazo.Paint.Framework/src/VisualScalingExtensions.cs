using Sytazo.Diagnostics.Annotations;
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Provides a set of static methods for querying scaling information of visuals.
    /// </summary>
    public static class VisualScalingExtensions
    {
        /// <summary>
        /// Gets the scaling ratio of a visual in relation to device-independent pixels.
        /// </summary>
        /// <param name="visual">The visual of which to get the ratio.</param>
        /// <returns>The scaling ratio of the specified visual in relation to device-independent pixels.</returns>
        public static Size GetScalingRatioToDevice(this Visual visual)
        {
            return visual.GetTransformInfoToDevice().scale;
        }

        /// <summary>
        /// Gets the scaling ratio and rotation angle of a visual in relation to device-independent pixels.
        /// </summary>
        /// <param name="visual">The visual of which to get the transformation information.</param>
        /// <returns>The scaling ratio and rotation angle of the specified visual in relation to device-independent pixels.</returns>
        public static (Size scale, double rotate) GetTransformInfoToDevice([NotNull]this Visual visual)
        {
            if (visual == null)
            {
                throw new ArgumentNullException(nameof(visual));
            }

            var root = VisualRoot(visual);
            // The cast assumes TransformToAncestor yields a MatrixTransform; any other
            // GeneralTransform, such as one through a 3D viewport, throws InvalidCastException.
            var matrix = ((MatrixTransform)visual.TransformToAncestor(root)).Value;

            var compositionTarget = PresentationSource.FromVisual(visual)?.CompositionTarget;

            // A visual not connected to a presentation source gets no device transform, so the
            // result is in device-independent units.
            if (compositionTarget != null)
            {
                matrix.Append(compositionTarget.TransformToDevice);
            }

            Vector u = new Vector(1, 0);
            Vector v = matrix.Transform(u);
            // Angle in degrees of the transformed x axis; a 90 degree layout rotation maps (1, 0)
            // to (0, 1) and gives 90.
            double rotate = Vector.AngleBetween(u, v);
            // Undoing the rotation leaves scale and shear, so the unit rectangle's bounds measure
            // size along the element's own axes rather than an enlarged rotated box.
            matrix.Rotate(-rotate);

            // With a device scale of 1.5 and no layout transform, the unit rectangle becomes 1.5
            // by 1.5.
            Rect size = new Rect(new Size(1, 1));
            size.Transform(matrix);

            return (size.Size, rotate);
        }

        /// <summary>
        /// Gets the root visual of the visual tree that contains the specified visual.
        /// </summary>
        /// <param name="visual">The visual whose root to get.</param>
        /// <returns>The root visual of the specified visual.</returns>
        [NotNull]
        private static Visual VisualRoot([NotNull] Visual visual)
        {
            if (visual == null)
            {
                throw new ArgumentNullException(nameof(visual));
            }

            Visual result = visual;
            DependencyObject current = VisualTreeHelper.GetParent(visual);

            while (current != null)
            {
                // Parents that are not Visual are skipped so the transform target stays a Visual.
                if (current is Visual visual2)
                {
                    result = visual2;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return result;
        }
    }
}
