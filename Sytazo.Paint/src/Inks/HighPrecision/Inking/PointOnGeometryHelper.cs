/*
 * Finds where a vertical line crosses a geometry's outline. It flattens the geometry to straight
 * edges and checks each edge, including the closing edge of closed figures.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Inking;

/// <summary>
/// 求几何图形轮廓上的点
/// </summary>
public static class PointOnGeometryHelper
{
    /// <summary>
    /// 竖线 X = <paramref name="x"/> 与几何图形轮廓的交点，按轮廓的先后顺序排列
    /// </summary>
    public static List<Point> GetPointsOnPath(double x, Geometry geometry)
    {
        var result = new List<Point>();
        PathGeometry flattened = geometry.GetFlattenedPathGeometry();
        foreach (PathFigure figure in flattened.Figures)
        {
            Point last = figure.StartPoint;
            foreach (PathSegment segment in figure.Segments)
            {
                // Only line and polyline segments yield points. Any other kind adds nothing and
                // leaves the previous point in place.
                IEnumerable<Point> points = segment switch
                {
                    LineSegment line => new[] { line.Point },
                    PolyLineSegment polyLine => polyLine.Points,
                    _ => Enumerable.Empty<Point>(),
                };
                foreach (Point point in points)
                {
                    AddCrossing(result, x, last, point);
                    last = point;
                }
            }

            if (figure.IsClosed)
            {
                AddCrossing(result, x, last, figure.StartPoint);
            }
        }

        return result;
    }

    private static void AddCrossing(List<Point> result, double x, Point a, Point b)
    {
        // Both ends are inclusive, so a vertex lying exactly on the line is reported by each edge
        // that meets there. Example: the edge (0, 0)–(10, 20) at x = 5 gives t = 0.5 and the point
        // (5, 10).
        if ((a.X <= x && x <= b.X) || (b.X <= x && x <= a.X))
        {
            // A vertical piece lying on the line gives its first end.
            double t = a.X == b.X ? 0 : (x - a.X) / (b.X - a.X);
            result.Add(new Point(x, a.Y + (b.Y - a.Y) * t));
        }
    }
}
