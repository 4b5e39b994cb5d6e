/*
 * Tests CurveRecognizer.TryRecognizeLine, which fits a line to a stroke's points or rejects the
 * stroke. Also tests two eraser geometry helpers: the band that 求两圆轨迹线 gives between two 圆 values,
 * and a point test against a convex polygon.
 */
using System.Windows;
using Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing;
using Sytazo.Paint.Inks.InkRecognizerWinRT;
using Xunit;

namespace Sytazo.Paint.Ink.Tests
{
    public class CurveRecognizerTests
    {
        [Fact]
        public void A_nearly_straight_stroke_becomes_a_line_along_its_axis()
        {
            // These are 21 points from x = 0 to 200 that alternate between y = 100 and 101, a
            // straight stroke with one unit of jitter.
            var points = Enumerable.Range(0, 21).Select(i => new Point(i * 10, i % 2 == 0 ? 100 : 101)).ToList();

            Assert.True(CurveRecognizer.TryRecognizeLine(points, out var line));
            // Precision 0 compares the values after rounding to whole numbers, so the fitted ends
            // only need to land near these values.
            Assert.Equal(0, line.Start.X, 0);
            Assert.Equal(200, line.End.X, 0);
            Assert.Equal(100.5, line.Start.Y, 0);
        }

        [Theory]
        [InlineData("corner")]
        [InlineData("short")]
        [InlineData("loop")]
        [InlineData("nan")]
        public void Strokes_that_are_no_line_are_rejected(string kind)
        {
            // The rejected strokes are a right-angle corner, a stroke only 10 units long, one that
            // runs out to 100 and back to 5, and one with a NaN coordinate.
            List<Point> points = kind switch
            {
                "corner" => new[] { new Point(0, 0), new Point(100, 0), new Point(100, 100) }.ToList(),
                "short" => new[] { new Point(0, 0), new Point(5, 0), new Point(10, 0) }.ToList(),
                "loop" => new[] { new Point(0, 0), new Point(100, 0), new Point(5, 0) }.ToList(),
                _ => new[] { new Point(0, 0), new Point(double.NaN, 0), new Point(100, 0) }.ToList(),
            };

            Assert.False(CurveRecognizer.TryRecognizeLine(points, out _));
        }

        [Fact]
        public void A_slowly_drawn_straight_stroke_with_dense_samples_is_still_a_line()
        {
            var points = Enumerable.Range(0, 401).Select(i => new Point(i * 0.3, 50)).ToList();

            Assert.True(CurveRecognizer.TryRecognizeLine(points, out var line));
            Assert.Equal(120, line.End.X, 0);
        }
    }

    public class CircleEraserGeometryTests
    {
        [Fact]
        public void The_swept_band_of_a_moving_round_eraser_covers_the_path_between_its_circles()
        {
            var track = new 圆(new Point(0, 0), 10).求两圆轨迹线(new 圆(new Point(100, 0), 10));

            // The band reaches 10 units from the path between the centres. (50, 9) is inside and
            // (50, 11) outside, (-8, 0) lies within the first end and (115, 0) lies beyond the
            // second.
            Assert.True(track.Contains(new Point(50, 9)));
            Assert.True(track.Contains(new Point(-8, 0)));
            Assert.False(track.Contains(new Point(50, 11)));
            Assert.False(track.Contains(new Point(115, 0)));
        }

        [Fact]
        public void A_point_is_inside_a_convex_polygon_only_within_its_edges()
        {
            var square = new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) };

            Assert.True(Geometry2DHelper.求点是否在任意凸多边形内部算法(new Point(5, 5), square));
            Assert.False(Geometry2DHelper.求点是否在任意凸多边形内部算法(new Point(15, 5), square));
        }
    }
}
