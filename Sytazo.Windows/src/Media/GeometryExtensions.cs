/*
 * Converts between WPF geometries and point sequences: GetPoints flattens a geometry into the
 * vertices of its line segments, and ConvertToGeometry joins points back into a single closed,
 * filled, frozen polygon.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.Media;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public static class GeometryExtensions
{
  public static IEnumerable<Point> GetPoints(this Geometry geometry)
  {
    // Flattening turns curves and arcs into line and polyline segments, which is why only those
    // two kinds are read below; any other segment kind contributes no points.
    var figures = geometry.GetFlattenedPathGeometry().Figures.ToArray();

    // Points are returned in the outline's order, figure by figure, each figure from its start point.
    return figures.SelectMany(
                       x =>
                       {
                         return x.Segments.SelectMany(
                                          s =>
                                          {
                                            return s is PolyLineSegment polyLine ? polyLine.Points
                                                   : s is LineSegment line ? new[] { line.Point }
                                                   : Enumerable.Empty<Point>();
                                          }
                                      )
                                 .Prepend(x.StartPoint);
                       }
                   );
  }

  public static StreamGeometry ConvertToGeometry(this IEnumerable<Point> points)
  {
    var streamGeometry = new StreamGeometry();
    using (var context = streamGeometry.Open())
    {
      // Materializes a lazy sequence once, so Any, First and Skip below do not enumerate the
      // source several times.
      points = points as ICollection<Point> ?? points.ToArray();
      if (points.Any())
      {
        // The figure is filled and closed, so the last point joins back to the first; an empty
        // sequence yields an empty geometry.
        context.BeginFigure(points.First(), true, true);
        foreach (var item in points.Skip(1))
        {
          context.LineTo(item, true, true);
        }
      }
    }
    // Freezing makes the geometry read-only and usable from other threads.
    streamGeometry.Freeze();
    return streamGeometry;
  }
}
