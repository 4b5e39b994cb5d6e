/*
 * Builds a matrix from a scale of (2, 3), a 30° rotation and a translation of (7, -4), then checks
 * that MatrixToGroup recovers each part. Nearly.Equals allows for rounding error.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Mathematics;
using Xunit;

namespace Sytazo.Windows.Tests
{
    public class MathematicsTests
    {
        [Fact]
        public void MatrixSplitsIntoScaleRotationAndTranslation()
        {
            var size = new Size(100, 50);
            var matrix = Matrix.Identity;
            matrix.Scale(2, 3);
            // (100, 75) is the centre (50, 25) of the 100×50 size after scaling by (2, 3), the
            // point that ScaleAtZeroRotateAtCenter rotates about.
            matrix.RotateAt(30, 100, 75);
            matrix.Translate(7, -4);

            var (scale, angle, translate) = TransformMatrix.MatrixToGroup(matrix, TransformMatrix.Centers.ScaleAtZeroRotateAtCenter(size));

            Assert.True(Nearly.Equals(new Vector(2, 3), scale));
            Assert.True(Nearly.Equals(30, angle));
            Assert.True(Nearly.Equals(new Vector(7, -4), translate));
        }
    }
}
