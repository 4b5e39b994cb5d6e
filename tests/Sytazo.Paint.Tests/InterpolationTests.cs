using System.Windows;
using Sytazo.Paint.Inks;
using Xunit;

namespace Sytazo.Paint.Ink.Tests
{
    public class InterpolationTests
    {
        [Fact]
        public void Points_are_smoothed_by_a_curve_through_the_middle_point()
        {
            var interpolator = new QuadraticBezierPointInterpolator { InterpolationCount = 2 };
            Assert.Empty(interpolator.Next(new Point(0, 0)));
            Assert.Empty(interpolator.Next(new Point(10, 10)));

            var points = interpolator.Next(new Point(20, 0)).ToList();

            // From the first point, half way along the curve towards the midpoint (15, 5).
            Assert.Equal(new[] { new Point(0, 0), new Point(8.75, 6.25) }, points);
            // The next curve starts at that midpoint.
            Assert.Equal(new Point(15, 5), interpolator.Next(new Point(30, 0)).First());
        }

        [Fact]
        public void Without_a_fixed_count_the_curve_gets_more_points_when_longer()
        {
            var interpolator = new QuadraticBezierPointInterpolator { InterpolationCount = null, InterpolationDistanceThreashold = 10 };
            // Next is lazy: the points are only taken when its result is enumerated.
            interpolator.Next(new Point(0, 0)).ToList();
            interpolator.Next(new Point(100, 0)).ToList();

            Assert.Equal(15, interpolator.Next(new Point(200, 0)).Count());
        }

        [Fact]
        public void A_disabled_interpolator_passes_points_through()
        {
            var interpolator = new QuadraticBezierPointInterpolator { IsEnabled = false };

            Assert.Equal(new[] { new Point(3, 4) }, interpolator.Next(new Point(3, 4)));
        }
    }
}
