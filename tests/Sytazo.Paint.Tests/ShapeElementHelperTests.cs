/*
 * Tests ShapeElementHelper on a circle crossed by two segments, and on an ellipse with no size.
 */
using System;
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class ShapeElementHelperTests
    {
        [Fact]
        public void ACircleMeetsAHorizontalAndAVerticalSegment()
        {
            // A circle of radius 5 at the origin meets y = 3 where x = ±√(25 − 9) = ±4, and meets
            // x = 3 at y = ±4. Rounding and sorting remove float noise and point order.
            var horizontal = ShapeElementHelper.GetEllipseIntersectPoint(new Point(0, 0), 5, new Point(-10, 3), new Point(10, 3));
            var vertical = ShapeElementHelper.GetEllipseIntersectPoint(new Point(0, 0), 5, new Point(3, -10), new Point(3, 10));

            Assert.Equal(new[] { -4.0, 4.0 }, horizontal.Select(p => Math.Round(p.X, 6)).OrderBy(x => x));
            Assert.Equal(new[] { -4.0, 4.0 }, vertical.Select(p => Math.Round(p.Y, 6)).OrderBy(y => y));
        }

        [Fact]
        public async Task AnEllipseOfNoWidthGivesNoPointsInsteadOfHanging()
        {
            // Running on the thread pool and racing a 2-second delay makes a hang fail the test
            // instead of blocking the whole run.
            var points = Task.Run(() => ShapeElementHelper.GetEllipsePoints(new Point(5, 5), 0, 0));

            Assert.Same(points, await Task.WhenAny(points, Task.Delay(TimeSpan.FromSeconds(2))));
            Assert.Empty(await points);
        }
    }
}
