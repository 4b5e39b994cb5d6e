/*
 * Represents an unbounded line through Origin along Direction. It projects points onto that line
 * and intersects the line with planes.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class Ray3D
    {
        public Vector3D Direction { get; set; }

        public Point3D Origin { get; set; }

        public Ray3D()
        {
        }

        public Ray3D(Point3D origin, Vector3D direction)
        {
            this.Origin = origin;
            this.Direction = direction;
        }

        public Ray3D(Point3D point1, Point3D point2)
        {
            this.Origin = point1;
            // Direction points from point2 toward point1; (0,0,0) and (1,0,0) give (-1,0,0).
            this.Direction = point1 - point2;
        }

        public Point3D GetNearest(Point3D point)
        {
            // Projects onto the whole line, not only the part with t ≥ 0; Direction need not be
            // unit length, but a zero Direction yields NaN coordinates.
            return this.Origin + Vector3D.DotProduct(point - this.Origin, this.Direction)/this.Direction.LengthSquared*this.Direction;
        }

        public Point3D? PlaneIntersection(Point3D position, Vector3D normal)
        {
            Point3D result;
            return this.PlaneIntersection(position, normal, out result) ? result : new Point3D?();
        }

        public bool PlaneIntersection(Point3D position, Vector3D normal, out Point3D intersection)
        {
            var normalAndDirectionDotProduct = Vector3D.DotProduct(normal, this.Direction);
            // Only an exact zero counts as parallel. The parameter is not limited to t ≥ 0, so a
            // plane behind Origin still yields an intersection.
            if (normalAndDirectionDotProduct.Equals(0))
            {
                intersection = new Point3D();
                return false;
            }
            intersection = this.Origin + Vector3D.DotProduct(normal, position - this.Origin)/normalAndDirectionDotProduct*this.Direction;
            return true;
        }
    }
}
