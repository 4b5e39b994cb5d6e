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
        /// not included.
        /// </summary>
        public static IEnumerable<Point> GetPoint(this Geometry geometry)
        {
            var paths = geometry.GetFlattenedPathGeometry().Figures.SelectMany(x => x.Segments).ToArray();

            // Polyline points come first and single-line points after, so the order can differ
            // from the outline's.
            var result = paths.OfType<PolyLineSegment>().SelectMany(x => x.Points);
            result     = result.Concat(paths.OfType<LineSegment>().Select(x => x.Point));

            return result;
        }

        public static StreamGeometry ConvertToGeometry(this IEnumerable<Point> points)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open()) {
                // Empty input gives an empty frozen geometry. A lazy sequence is enumerated
                // several times here.
                if (points.Any()) {
                    ctx.BeginFigure(points.First(), true, true);
                    var remainPoints = points.Skip(1);
                    foreach (var remainPoint in remainPoints) {
                        ctx.LineTo(remainPoint, true, true);
                    }
                }
            }
            // Frozen, the shape is read-only and usable from other threads.
            geometry.Freeze();
            return geometry;
        }
    }
}
