using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing
{
    internal static class Geometry2DHelper
    {
        /// <summary>
        /// Inclusive test: a point exactly on any circle's edge counts as contained. An empty
        /// center list returns false.
        /// </summary>
        public static bool ContainsInCircles(Point point, Point[] 圆心坐标列表, double 圆角半径)
        {
            double 圆角半径平方 = 圆角半径 * 圆角半径;
            foreach (var 圆心坐标 in 圆心坐标列表)
            {
                // Squared distances are compared to avoid a square root.
                double 矢量长度平方 = (point.X - 圆心坐标.X) * (point.X - 圆心坐标.X) + (point.Y - 圆心坐标.Y) * (point.Y - 圆心坐标.Y);
                if (矢量长度平方 <= 圆角半径平方)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Convex-polygon test: a point is inside only if it is on the same side of every edge.
        /// Edges are walked from each vertex back to the previous one, and the closing edge from
        /// the first to the last vertex is tested too. Zero or one vertex returns true.
        /// </summary>
        public static bool ContainsInPolygon(Point point, Point[] polygon)
        {
            for (int i = 0; i < polygon.Length; i++)
            {
                var currentPoint = polygon[i];
                var anticlockwiseNextPoint = polygon[i == 0 ? polygon.Length - 1 : i - 1];
                // A positive cross product puts the point on the outer side of the edge. Zero,
                // meaning a point on the edge line, counts as inside.
                if (DoCrossProduct(point, currentPoint, anticlockwiseNextPoint) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static double DoCrossProduct(Point point, Point currentPoint, Point anticlockwiseNextPoint)
        {
            return (currentPoint.X - point.X) * (anticlockwiseNextPoint.Y - point.Y)
                   - (currentPoint.Y - point.Y) * (anticlockwiseNextPoint.X - point.X);
        }
    }
}
