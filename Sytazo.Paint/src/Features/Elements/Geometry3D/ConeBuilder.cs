using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Builds a cone standing on its base, its centroid of height at the origin: the apex above, the
/// round base below. Face 0 is the side (a fan from the apex), face 1 the base.
/// </summary>
public class ConeBuilder : GeometryBuilder
{
    private const int RimGroup = 1;
    private const int SilhouetteGroup = 2;

    private readonly List<int> _bottomPointIndexes = new();
    private readonly int _apexIndex;
    private readonly int _bottomCenterIndex;

    public ConeBuilder(Visual3D owner) : this(owner, DefaultRadius, DefaultHeight)
    {
    }

    public ConeBuilder(Visual3D owner, double radius, double height) : base(owner)
    {
        var halfHeight = height * MathHelper.Half;
        var offset = (Vector3D)Center;
        BottomPoints = new List<Point3D>();
        for (var i = 0; i <= Smoothness; i++)
        {
            BottomPoints.Add(GetPointAtCircle(radius, i, -halfHeight) + offset);
        }

        Apex = new Point3D(0, halfHeight, 0) + offset;
        BottomCenter = new Point3D(0, -halfHeight, 0) + offset;

        var positions = new List<Point3D> { Apex };
        foreach (var point in BottomPoints)
        {
            positions.Add(point);
            _bottomPointIndexes.Add(positions.Count - 1);
        }

        positions.Add(BottomCenter);
        Positions = positions;
        _apexIndex = 0;
        _bottomCenterIndex = positions.Count - 1;

        var side = new List<int>();
        for (var i = 1; i < BottomPoints.Count; i++)
        {
            side.AddRange(new[] { _apexIndex, i, i + 1 });
        }

        // Walking the rim backwards turns the base outwards (down) and lists its rim in reverse,
        // which is how the base is seen from below.
        var bottom = new List<int>();
        for (var i = BottomPoints.Count - 1; i >= 1; i--)
        {
            bottom.AddRange(new[] { _bottomCenterIndex, i + 1, i });
        }

        Indices = new List<List<int>> { side, bottom };
    }

    /// <summary>
    /// The rim of the base, from 0 degrees round to 360 (the first point again).
    /// </summary>
    public IList<Point3D> BottomPoints { get; }

    public Point3D Apex { get; }

    public Point3D BottomCenter { get; }

    /// <summary>
    /// The rim, and the two sides of the cone as seen from the viewer.
    /// </summary>
    public override Geometry UpdateBoundsGeometry()
    {
        var boundsGeometry = new PathGeometry();
        var transform = Owner.TransformToAncestor(Viewport);
        if (transform == null)
        {
            return boundsGeometry;
        }

        var rim = BottomPoints.Select(transform.Transform).ToList();
        boundsGeometry.Figures.Add(new PathFigure(rim[0], new[] { new PolyLineSegment(rim.Skip(1), true) }, true));
        if (GetTurningIndexes() is ({ } first, { } second))
        {
            boundsGeometry.Figures.Add(new PathFigure(transform.Transform(Positions[first]), new[]
            {
                new PolyLineSegment(new[] { transform.Transform(Apex), transform.Transform(Positions[second]) }, true)
            }, false));
        }

        return boundsGeometry;
    }

    public override Model3DGroup ToEdges(double thickness)
    {
        var result = new Model3DGroup();
        var rim = new Model3DGroup();
        for (var i = 0; i < _bottomPointIndexes.Count - 1; i++)
        {
            rim.Children.Add(CreateLine(_bottomPointIndexes[i], _bottomPointIndexes[i + 1], thickness, RimGroup));
        }

        result.Children.Add(rim);
        return result;
    }

    public override Model3DGroup ToOutlines(double thickness, int frequency)
    {
        var result = new Model3DGroup();
        if (GetTurningIndexes() is ({ } first, { } second))
        {
            result.Children.Add(CreateVisibleLine(Apex, Positions[first], thickness, SilhouetteGroup));
            result.Children.Add(CreateVisibleLine(Apex, Positions[second], thickness, SilhouetteGroup));
        }

        return result;
    }

    public override IList<Line3DProjection> ToLines()
    {
        var lines = new List<Line3DProjection>();
        for (var i = 0; i < _bottomPointIndexes.Count - 1; i++)
        {
            lines.Add(CreateLine3DProjection(_bottomPointIndexes[i], _bottomPointIndexes[i + 1], RimGroup));
        }

        if (GetTurningIndexes() is ({ } first, { } second))
        {
            lines.Add(CreateLine3DProjection(_apexIndex, first, SilhouetteGroup, true));
            lines.Add(CreateLine3DProjection(_apexIndex, second, SilhouetteGroup, true));
        }

        return lines;
    }

    /// <summary>
    /// The base; the curved side is no plane.
    /// </summary>
    public override IList<Plane3DProjection> ToPlanes()
    {
        var rim = BottomPoints.Reverse().ToList();
        var normal = Vector3D.CrossProduct(rim[1] - rim[0], rim[2] - rim[0]);
        var direction = TransformToScreen(Center + normal) - TransformToScreen(Center);
        return new List<Plane3DProjection>
        {
            new(normal, direction, BottomCenter, TransformToScreen(BottomCenter), rim.Select(TransformToScreen))
        };
    }

    /// <summary>
    /// The side cut into one triangle per rim step (apex and two neighbouring rim points), for
    /// unfolding: each triangle turns down onto the base's plane on its own.
    /// </summary>
    public override Model3DGroup ToSideSlices()
    {
        var group = new Model3DGroup();
        for (var i = 0; i < BottomPoints.Count - 1; i++)
        {
            group.Children.Add(SurfaceModel3DBuilder.CreateSurface(new[] { Apex, BottomPoints[i], BottomPoints[i + 1] }));
        }

        return group;
    }

    protected override void UpdatePositionVisibles()
    {
        base.UpdatePositionVisibles();
        CorrectVisibiliesOnCircle(_bottomPointIndexes);
    }

    /// <summary>
    /// The rim points where the sides of the cone, as seen, meet the base.
    /// </summary>
    private (int?, int?) GetTurningIndexes()
    {
        int? first = null;
        int? second = null;
        CalculateCircleTurnings(_bottomPointIndexes, BottomCenter, ref first, ref second);
        return (first, second);
    }
}
