using System.Windows;
using System.Windows.Media;
using RectStretch = Sytazo.Mathematics.RectStretch;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Xunit;

namespace Sytazo.Windows.Tests
{
    public class MathematicsTests
    {
        [Fact]
        public void NearlyComparesWithinTheTolerance()
        {
            Assert.True(Nearly.Equals(1.0, 1.000001));
            Assert.False(Nearly.Equals(1.0, 1.001));
            Assert.True(new Rect(0, 0, 10, 10).Nearly(new Rect(0.4, 0, 10, 10), 0.5));
            Assert.False(2.0.Nearly(2.1));
        }

        [Fact]
        public void RotateAndCentre()
        {
            var rotated = Geometry2D.Rotate(new Vector(1, 0), 90);
            // Positive angles turn counter-clockwise in mathematical axes (y up).
            Assert.True(Nearly.Equals(new Vector(0, -1), rotated));
            Assert.True(Nearly.Equals(new Vector(-1, 0), new Vector(0, -1).Rotate(90)));
            Assert.Equal(new Point(15, 30), new Rect(10, 20, 10, 20).Center());
        }

        [Fact]
        public void FillIntoKeepsTheAspectRatioAndCentres()
        {
            var uniform = new Rect(0, 0, 200, 100).FillInto(new Rect(0, 0, 100, 100));
            Assert.Equal(new Rect(0, 25, 100, 50), uniform);
            var toFill = new Rect(0, 0, 200, 100).FillInto(new Rect(0, 0, 100, 100), RectStretch.UniformToFill);
            Assert.Equal(new Rect(-50, 0, 200, 100), toFill);
        }

        [Fact]
        public void RectChecksForLayout()
        {
            Assert.True(new Rect(double.NaN, 0, 1, 1).HasAnyNaN());
            Assert.False(new Rect(0, 0, 1, 1).HasAnyNaN());
            Assert.True(Rect.Empty.IsZeroSize());
            Assert.True(new Rect(5, 5, 0, 0).IsZeroSize());
            Assert.False(new Rect(5, 5, 0, 3).IsZeroSize());
            Assert.Equal(5, new Point(0, 0).Distance(new Point(3, 4)));
        }

        [Fact]
        public void LineSegmentsIntersectOnlyWithinBothSegments()
        {
            var crossing = LineSegment.Intersect(new LineSegment(new Point(0, 0), new Point(10, 10)), new LineSegment(new Point(0, 10), new Point(10, 0)));
            Assert.True(crossing.HasValue && Nearly.Equals(new Point(5, 5), crossing.Value));
            Assert.Null(LineSegment.Intersect(new LineSegment(new Point(0, 0), new Point(1, 1)), new LineSegment(new Point(0, 10), new Point(10, 0))));
        }

        [Fact]
        public void MatrixSplitsIntoScaleRotationAndTranslation()
        {
            var size = new Size(100, 50);
            var matrix = Matrix.Identity;
            matrix.Scale(2, 3);
            matrix.RotateAt(30, 100, 75);
            matrix.Translate(7, -4);

            var (scale, angle, translate) = TransformMatrix.MatrixToGroup(matrix, TransformMatrix.Centers.ScaleAtZeroRotateAtCenter(size));

            Assert.True(Nearly.Equals(new Vector(2, 3), scale));
            Assert.True(Nearly.Equals(30, angle));
            Assert.True(Nearly.Equals(new Vector(7, -4), translate));
        }
    }
}
