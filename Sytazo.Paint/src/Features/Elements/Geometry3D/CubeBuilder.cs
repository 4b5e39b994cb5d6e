using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Builds a box of the given size centred on the origin, its faces and edges laid out as those of
/// a four-sided prism: bottom, top, then the four sides.
/// </summary>
public class CubeBuilder : PrismBuilder
{
    public CubeBuilder(Visual3D owner, Size3D size) : base(owner, 4, 1, size.Y)
    {
        var x = size.X * MathHelper.Half;
        var y = size.Y * MathHelper.Half;
        var z = size.Z * MathHelper.Half;
        var offset = (Vector3D)Center;
        // The prism's corner order: counter-clockwise seen from +Y, bottom four then top four.
        Positions = new List<Point3D>
        {
            new Point3D(x, -y, -z) + offset, new Point3D(-x, -y, -z) + offset,
            new Point3D(-x, -y, z) + offset, new Point3D(x, -y, z) + offset,
            new Point3D(x, y, -z) + offset, new Point3D(-x, y, -z) + offset,
            new Point3D(-x, y, z) + offset, new Point3D(x, y, z) + offset,
        };
    }
}
