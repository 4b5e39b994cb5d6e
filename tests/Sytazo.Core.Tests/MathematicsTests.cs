/*
 * Checks the geometry helpers with worked numbers: tolerant comparison, fitting and aligning one
 * rectangle into another, rotation with the Y axis pointing down, segment intersection, and where
 * a line crosses a circle.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Mathematics;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class MathematicsTests
    {
        [Fact]
        public void NearlyComparesWithinAStrictTolerance()
        {
            // A gap of 0.9E-5 passes and 2E-5 fails, so the tolerance lies between the two. NaN is
            // never equal, even to itself.
            Assert.True(Nearly.Equals(1.0, 1.0 + 0.9E-5));
            Assert.False(Nearly.Equals(1.0, 1.0 + 2E-5));
            Assert.False(Nearly.Equals(double.NaN, double.NaN));
            // Points are compared coordinate by coordinate, so a gap of 0.000001 in X passes.
            Assert.True(Nearly.Equals(new Point(1, 2), new Point(1.000001, 2)));
        }

        [Fact]
        public void RectIsFittedUniformlyAndAligned()
        {
            var outer = new Rect(0, 0, 100, 50);

            // With the default Uniform stretch, 10x10 into 100x50 scales by the smaller ratio, 5,
            // giving 50x50, centred at x = (100 - 50) / 2 = 25.
            Assert.Equal(new Rect(25, 0, 50, 50), new Rect(0, 0, 10, 10).FillInto(outer));
            // UniformToFill scales by the larger ratio, 10, giving 100x100, centred at y = (50 -
            // 100) / 2 = -25.
            Assert.Equal(new Rect(0, -25, 100, 100), new Rect(0, 0, 10, 10).FillInto(outer, RectStretch.UniformToFill));
            Assert.Throws<NotImplementedException>(() => new Rect(0, 0, 10, 10).FillInto(outer, RectStretch.Fill));
            // Aligning keeps the size and moves the rectangle to the corner: 100 - 10 = 90 and 50
            // - 10 = 40.
            Assert.Equal(new Rect(90, 40, 10, 10), new Rect(0, 0, 10, 10).AlignTo(outer, AlignmentSettings.BottomRight));
            Assert.Equal(new Point(50, 25), outer.Center());
        }

        [Fact]
        public void ALineIsFittedWhenFillingUniformly()
        {
            var outer = new Rect(0, 0, 100, 50);

            // A line with zero height is scaled by its width ratio, 100 / 10 = 10, and centred at
            // y 25. A line with zero width is scaled by 50 / 10 = 5 to 50 tall and centred at x
            // 50.
            Assert.Equal(new Rect(0, 25, 100, 0), new Rect(0, 0, 10, 0).FillInto(outer, RectStretch.UniformToFill));
            Assert.Equal(new Rect(50, 0, 0, 50), new Rect(0, 0, 0, 10).FillInto(outer, RectStretch.UniformToFill));
        }

        [Fact]
        public void VectorIsRotatedCounterclockwiseOnScreen()
        {
            // The Y axis grows downward, so (0, -2) points up and a quarter turn brings it left.
            Assert.True(Nearly.Equals(new Vector(-2, 0), Geometry2D.Rotate(new Vector(0, -2), 90)));
            // An angle of 90 gives a unit vector pointing up, so 0 points along +X and angles turn
            // toward -Y.
            Assert.True(Nearly.Equals(new Vector(0, -1), Geometry2D.UnitVecor(90)));
        }

        [Fact]
        public void SegmentsIntersectOnlyWithinBothSegments()
        {
            var diagonal = new LineSegment(new Point(0, 0), new Point(2, 2));

            // The two diagonals cross at (1, 1). The second pair's lines meet at (1.5, 1.5), which
            // is on the diagonal but not on the segment from x 3 to 4, so the result is null.
            Assert.Equal(new Point(1, 1), LineSegment.Intersect(diagonal, new LineSegment(new Point(0, 2), new Point(2, 0))));
            Assert.Null(LineSegment.Intersect(diagonal, new LineSegment(new Point(3, 0), new Point(4, -1))));
        }

        [Fact]
        public void LineCrossesACircleAtTwoPoints()
        {
            // For y = x and radius √2, x² + x² = 2 gives x = ±1. For y = 3 and radius 5, x² + 9 =
            // 25 gives x = ±4.
            var slanted = IntersectionCompute.LineAndCircle(new Line(new Point(0, 0), new Point(1, 1)), new Point(0, 0), Math.Sqrt(2));
            var horizontal = IntersectionCompute.LineAndCircle(new Line(new Point(0, 3), new Point(1, 3)), new Point(0, 0), 5);

            // The square root leaves tiny errors, so X is rounded to 6 places and sorted, since
            // the order of the slanted points is not checked.
            Assert.Equal(new[] { -1.0, 1.0 }, slanted.Select(p => Math.Round(p.X, 6)).OrderBy(x => x));
            Assert.All(slanted, p => Assert.True(Nearly.Equals(p.X, p.Y)));
            // For the horizontal line the points come back in the order (4, 3), then (-4, 3).
            Assert.Equal(new[] { new Point(4, 3), new Point(-4, 3) }, horizontal);
        }
    }
}
