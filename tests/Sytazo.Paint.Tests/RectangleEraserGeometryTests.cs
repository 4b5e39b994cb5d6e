/*
 * Checks that ContainsInPolygon treats the polygon as closed, so the edge from the last vertex
 * back to the first also bounds it: (-5, 5) lies beyond the edge from (0, 10) to (0, 0).
 */
using System.Windows;
using Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing;
using Xunit;

namespace Sytazo.Paint.Ink.Tests
{
    public class RectangleEraserGeometryTests
    {
        [Fact]
        public void A_point_beyond_the_edge_from_the_last_vertex_to_the_first_is_outside_the_polygon()
        {
            var square = new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) };

            Assert.True(Geometry2DHelper.ContainsInPolygon(new Point(5, 5), square));
            Assert.False(Geometry2DHelper.ContainsInPolygon(new Point(-5, 5), square));
        }
    }
}
