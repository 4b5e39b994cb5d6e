/*
 * Returns regular polygon vertices by starting from the direction vector, scaled to the radius,
 * and turning it by 360 / pointCount for each next vertex. A pointCount of 0 returns an empty
 * array.
 */
using System.Windows;
using Sytazo.Algorithm;

namespace Sytazo.Paint.Figures
{
    public static class PolygonHelper
    {
        public static Point[] GetPolygonPoints(int pointCount, double radius, Point center, Vector direction)
        {
            var points = new Point[pointCount];

            // Only the direction of the vector matters, because it is divided by its own length
            // before scaling.
            var vector = direction / direction.Length * radius;
            var angle = 360.0 / pointCount;

            for (var i = 0; i < pointCount; i++)
            {
                points[i] = center + vector;
                vector = vector.Rotate(angle);
            }

            return points;
        }

    }
}
