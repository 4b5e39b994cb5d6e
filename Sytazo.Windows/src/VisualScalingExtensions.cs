using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Windows
{
    /// <summary>This provides routines that are useful when working with drawing graphics elements.</summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
    public static class VisualScalingExtensions
    {
        /// <summary>In theory the amount of DIPS in size that this Visual will occupy on the screen when rendered.</summary>
        /// <param name="visual">The Visual to get the scale ratio from.</param>
        /// <remarks>Due to floating point rounding errors, the actual amount of physical pixels may be different than expected.</remarks>
        public static Size GetScalingRatioToDevice(this Visual visual)
        {
            (Size result, _) = visual.GetTransformInfoToDevice();
            return result;
        }

        /// <summary>In theory the amount of DIPS in size that this Visual will occupy on the screen when rendered.</summary>
        /// <param name="visual">The Visual to get the scale ratio from.</param>
        /// <remarks>Due to floating point rounding errors, the actual amount of physical pixels may be different than expected.</remarks>
        public static (Size Size, double Theta) GetTransformInfoToDevice([NotNull] this Visual visual)
        {
            if (visual is null)
            {
                throw new ArgumentNullException(nameof(visual));
            }

            Visual root = visual.VisualRoot();

            Matrix matrix = ((MatrixTransform)visual.TransformToAncestor(root)).Value;

            CompositionTarget? compositionTarget = PresentationSource.FromVisual(visual)?.CompositionTarget;
            if (compositionTarget is not null)
            {
                // Appended after the visual-to-root transform so that DIPs become physical pixels.
                // Without a presentation source the result stays in DIPs.
                matrix.Append(compositionTarget.TransformToDevice);
            }

            // No matter what the transform is, our original (1, 0) vector will end up somewhere else
            // and that vector is the one that originally had an angle of 0
            Vector original = new Vector(1, 0);
            // Where the x unit vector lands gives the rotation, and Vector.AngleBetween returns it
            // in degrees, the unit Matrix.Rotate takes.
            Vector vectorToXAxis = matrix.Transform(original);

            double theta = Vector.AngleBetween(original, vectorToXAxis);

            // Rotating by -theta cancels the rotation, so only scale and skew remain, and the unit
            // square's bounds give the per-axis scale instead of a rotated box.
            matrix.Rotate(-theta);
            Rect transform = new Rect(new Size(1, 1));
            // At 150% monitor scaling with a 90° element rotation, (1,0) maps to (0,1.5), theta is
            // 90, and the size is 1.5 x 1.5.
            transform.Transform(matrix);
            return (transform.Size, theta);
        }

        /// <summary>
        /// Same as GetTransformInfoToDevice without the device transform. Matrix is a struct, so
        /// the caller's matrix is not rotated.
        /// </summary>
        internal static Size GetScaleSize(Matrix transform)
        {
            Vector original = new Vector(1, 0);
            Vector vectorToXAxis = transform.Transform(original);

            double theta = Vector.AngleBetween(original, vectorToXAxis);
            transform.Rotate(-theta);
            Rect r = new Rect(new Size(1, 1));
            r.Transform(transform);

            return r.Size;
        }
    }
}
