/*
 * Tests WidthBeautifier.AddPoint with strokes fed in point by point. A down point opens a stroke
 * for its ink id, and moves return outline points and a width. An up point ends the stroke, and
 * after that further points give nothing.
 */
using System.Windows;
using Sytazo.Paint.Inks;
using Xunit;

namespace Sytazo.Paint.Ink.Tests
{
    public class BeautifierTests
    {
        /// <summary>
        /// Builds an InkPoint with ink id 1 unless told otherwise, the fixed 0.5 and the given time
        /// stamp.
        /// </summary>
        private static InkPoint Point(PointerStatus status, double x, double y, int time, int id = 1) =>
            new InkPoint(id, new Point(x, y), 0.5, time, status);

        [Fact]
        public void A_stroke_gives_its_outline_from_the_third_accepted_point_on()
        {
            var beautifier = new WidthBeautifier();
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusDown, 0, 0, 0), out _);
            // The move from (0, 0) to (20, 0) over 20 time units already yields a width, but it
            // gives no normal outline points until the third accepted point.
            var second = beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 20, 0, 20), out var secondWidth);
            var third = beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 40, 5, 40), out _);

            Assert.Empty(second.normalInkPoints);
            Assert.NotNull(secondWidth);
            Assert.NotEmpty(third.normalInkPoints);
            Assert.All(third.tempInkPoints, p => Assert.Equal(1, p.InkId));
            // The outline surrounds the written points: it reaches below and above the line through them.
            Assert.Contains(third.tempInkPoints, p => p.Point.Y < 0);
            Assert.Contains(third.tempInkPoints, p => p.Point.Y > 0);
        }

        [Fact]
        public void A_fast_stroke_is_drawn_thinner_than_a_slow_one()
        {
            // Each stroke moves 10 units in the given time, so a step of 10 is ten times faster
            // than a step of 100. The faster stroke's width must come out below the slower one's.
            double WidthAt(int step)
            {
                var beautifier = new WidthBeautifier();
                beautifier.AddPoint(10, Point(PointerStatus.PointerStatusDown, 0, 0, 0), out _);
                beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 0, 10, step), out var width);
                return width.Width;
            }

            Assert.True(WidthAt(100) > WidthAt(10));
        }

        [Fact]
        public void Jitter_and_points_of_an_unknown_or_finished_stroke_give_nothing()
        {
            var beautifier = new WidthBeautifier();
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusDown, 0, 0, 0), out _);

            // The 1-unit move counts as jitter, the id 2 point belongs to no opened stroke, and
            // the last move comes after the stroke has ended. Only the up point returns a result.
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 1, 0, 20), out var jitter);
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 50, 0, 20, id: 2), out var unknown);
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusUp, 30, 0, 40), out var up);
            beautifier.AddPoint(10, Point(PointerStatus.PointerStatusMove, 60, 0, 60), out var afterUp);

            Assert.Null(jitter);
            Assert.Null(unknown);
            Assert.NotNull(up);
            Assert.Null(afterUp);
        }
    }
}
