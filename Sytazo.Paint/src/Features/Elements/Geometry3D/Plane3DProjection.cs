using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// A face of a solid: its normal and centre in the solid's space and on the screen, and its
    /// corners on the screen.
    /// </summary>
    public class Plane3DProjection
    {
        public Plane3DProjection(Vector3D normal3D, Vector normal, Point3D center3D, Point center, IEnumerable<Point> vertices)
        {
            Normal3D = normal3D;
            Normal = normal;
            Center3D = center3D;
            Center = center;
            Vertices = vertices.ToList();
        }

        public Vector3D Normal3D { get; }
        public Vector Normal { get; }
        public Point3D Center3D { get; }
        public Point Center { get; }
        public IReadOnlyList<Point> Vertices { get; }
    }
}
