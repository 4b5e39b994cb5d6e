/*
 * Converts between WPF geometries and point lists. GetPoint flattens a geometry, so its curves
 * become line approximations, and reads off its outline points. ConvertToGeometry joins points
 * into a single closed, filled polyline that is frozen. A geometry with several figures comes back
 * from the round trip as one figure.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

namespace Sytazo.Windows
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Flattened outlines hold only line and polyline segments. Each figure's start point is
        /// included.
        /// </summary>
        public static IEnumerable<Point> GetPoint(this Geometry geometry)
        {
            var paths = geometry.GetFlattenedPathGeometry().Figures.ToArray();

            // Points are returned in the outline's order, figure by figure.
            var result = paths.SelectMany(f => new[] { f.StartPoint }.Concat(f.Segments.SelectMany(x =>
                x is PolyLineSegment ? ((PolyLineSegment)x).Points
                : x is LineSegment ? new[] { ((LineSegment)x).Point } : Enumerable.Empty<Point>())));

            return result;
        }

        public static StreamGeometry ConvertToGeometry(this IEnumerable<Point> points)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open()) {
                // The sequence is enumerated up to three times, by Any, First and Skip. With no
                // points, the result is an empty frozen geometry.
                if (points.Any()) {
                    // The figure is filled and closed, so the last point joins back to the first.
                    // For example, points A, B and C draw the triangle A-B-C-A.
                    ctx.BeginFigure(points.First(), true, true);
                    var remainPoints = points.Skip(1);
                    foreach (var remainPoint in remainPoints) {
                        ctx.LineTo(remainPoint, true, true);
                    }
                }
            }
            // A frozen geometry can't be changed and can be shared across threads.
            geometry.Freeze();
            return geometry;
        }
    }
}
