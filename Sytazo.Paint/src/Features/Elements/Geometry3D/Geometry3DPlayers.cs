using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

// The default players, one for each solid that an element shows; Geometry3DPlayerFactory finds
// them in this assembly. Each unfolds its solid into a net lying in the plane of its bottom face:
// the bottom stays, and every face beside it turns outwards about their common edge (a hinge
// whose axis runs against the counter-clockwise rim, so that the animation's negative angle
// turns it outwards). Faces are animated on the outside and the inside copies alike.

/// <summary>
/// 长方体展开：四个侧面绕底边向外翻下，顶面连在第一个侧面上一起翻下，成十字形。
/// </summary>
public class CubeGeometry3DPlayer : Geometry3DPlayer<CubeVisual3D>
{
    public CubeGeometry3DPlayer(CubeVisual3D geometry) : base(geometry)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);
        Storyboard.Children.Add(CreateAnimation(Geometry3DPlayers.PrismNet(Geometry3D)));
    }
}

/// <summary>
/// 棱柱展开：侧面绕底边向外翻下，顶面连在第一个侧面上一起翻下。
/// </summary>
public class PrismGeometry3DPlayer : Geometry3DPlayer<PrismVisual3D>
{
    public PrismGeometry3DPlayer(PrismVisual3D geometry) : base(geometry)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);
        Storyboard.Children.Add(CreateAnimation(Geometry3DPlayers.PrismNet(Geometry3D)));
    }
}

/// <summary>
/// 棱锥展开：每个侧面绕底边向外翻到底面所在的平面，成星形。
/// </summary>
public class PyramidGeometry3DPlayer : Geometry3DPlayer<PyramidVisual3D>
{
    public PyramidGeometry3DPlayer(PyramidVisual3D geometry) : base(geometry)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);
        var geometry = Geometry3D;
        var rim = ((PyramidBuilder)geometry.GeometryBuilder).BottomPositions;
        var sides = Enumerable.Range(0, rim.Count)
            .Select(i => Geometry3DPlayers.Turn(geometry, 1 + i, Geometry3DPlayers.Hinge(rim[i], rim[(i + 1) % rim.Count])));
        var angle = Geometry3DPlayers.SideAngle(geometry.Radius, geometry.Height, rim.Count);
        Storyboard.Children.Add(CreateAnimation(sides.SelectMany(x => x).ToList(), angle));
    }
}

/// <summary>
/// 圆锥展开：侧面切成的每个三角形绕底面圆周上的一段向外翻到底面所在的平面。
/// </summary>
public class ConeGeometry3DPlayer : Geometry3DPlayer<ConeVisual3D>
{
    public ConeGeometry3DPlayer(ConeVisual3D geometry) : base(geometry)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);
        var geometry = Geometry3D;
        var rim = ((ConeBuilder)geometry.GeometryBuilder).BottomPoints;
        var slices = Geometry3DPlayers.Slices(geometry, 0, rim);
        var angle = Geometry3DPlayers.SideAngle(geometry.Radius, geometry.Height, rim.Count - 1);
        Storyboard.Children.Add(CreateAnimation(slices, angle));
    }
}

/// <summary>
/// 圆柱展开：侧面切成的每个矩形绕底面圆周上的一段向外翻下，顶面连在第一块上一起翻下。
/// </summary>
public class CylinderGeometry3DPlayer : Geometry3DPlayer<CylinderVisual3D>
{
    public CylinderGeometry3DPlayer(CylinderVisual3D geometry) : base(geometry)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);
        var geometry = Geometry3D;
        var builder = (CylinderBuilder)geometry.GeometryBuilder;
        var top = builder.TopPoints;
        // The top circle (face 0) goes with the first slice: it turns about their common edge,
        // then with the slice about the bottom edge.
        var slices = Geometry3DPlayers.Slices(geometry, 2, builder.BottomPoints,
            i => i == 0 ? new[] { Geometry3DPlayers.Hinge(top[0], top[1]) } : Array.Empty<Hinge>(), 0);
        Storyboard.Children.Add(CreateAnimation(slices));
    }
}

internal static class Geometry3DPlayers
{
    /// <summary>
    /// The hinge on the rim edge from <paramref name="start"/> to <paramref name="end"/> (counter-clockwise).
    /// </summary>
    public static Hinge Hinge(Point3D start, Point3D end) => new(start, start - end);

    /// <summary>
    /// Face <paramref name="surfaceId"/>, outside and inside, turning about the given hinges in order.
    /// </summary>
    public static IEnumerable<HingedComponents> Turn(GeometryVisual3D geometry, int surfaceId, params Hinge[] hinges)
        => Faces(geometry, surfaceId).Select(face => new HingedComponents(new List<Model3D> { face }, hinges));

    /// <summary>
    /// A prism's net: face 0 is the bottom, 1 the top, 2 onwards the sides along the bottom rim.
    /// </summary>
    public static IList<HingedComponents> PrismNet(GeometryVisual3D geometry)
    {
        var builder = (PrismBuilder)geometry.GeometryBuilder;
        var positions = builder.Positions;
        var count = builder.SideIndicesList.Count;
        var result = new List<HingedComponents>();
        for (var i = 0; i < count; i++)
        {
            var side = Hinge(positions[i], positions[(i + 1) % count]);
            if (i > 0)
            {
                result.AddRange(Turn(geometry, 2 + i, side));
                continue;
            }

            // The top turns about its edge with the first side, then goes down with that side.
            var top = Hinge(positions[count], positions[count + 1]);
            result.AddRange(Faces(geometry, 1).Zip(Faces(geometry, 2),
                (topFace, sideFace) => new HingedComponents(new List<Model3D> { topFace, sideFace }, new List<Hinge> { top, side })));
        }

        return result;
    }

    /// <summary>
    /// The slices of the round side (face <paramref name="surfaceId"/>), each turning down about its
    /// rim step; a slice for which <paramref name="carriedHinges"/> gives hinges takes face
    /// <paramref name="carriedSurfaceId"/> along, first turning it about those.
    /// </summary>
    public static IList<HingedComponents> Slices(GeometryVisual3D geometry, int surfaceId, IList<Point3D> rim,
        Func<int, Hinge[]> carriedHinges = null, int carriedSurfaceId = -1)
    {
        var result = new List<HingedComponents>();
        var carried = carriedSurfaceId >= 0 ? Faces(geometry, carriedSurfaceId).ToList() : new List<Model3D>();
        var sides = Faces(geometry, surfaceId).ToList();
        for (var copy = 0; copy < sides.Count; copy++)
        {
            var slices = sides[copy] is Model3DGroup group ? group.Children.ToList() : new List<Model3D> { sides[copy] };
            for (var i = 0; i < slices.Count && i < rim.Count - 1; i++)
            {
                var hinge = Hinge(rim[i], rim[i + 1]);
                var extra = carriedHinges?.Invoke(i) ?? Array.Empty<Hinge>();
                result.Add(extra.Length > 0 && copy < carried.Count
                    ? new HingedComponents(new List<Model3D> { carried[copy], slices[i] }, extra.Append(hinge).ToList())
                    : new HingedComponents(new List<Model3D> { slices[i] }, new List<Hinge> { hinge }));
            }
        }

        return result;
    }

    /// <summary>
    /// How far a side leaning inwards from the rim of a regular base turns to lie flat outside it:
    /// 180 degrees less its slope, the slope rising by the height over the base's inradius.
    /// </summary>
    public static double SideAngle(double radius, double height, int sideCount)
    {
        var inradius = radius * Math.Cos(Math.PI / sideCount);
        return 180 - Math.Atan2(height, inradius) * 180 / Math.PI;
    }

    /// <summary>
    /// Face <paramref name="surfaceId"/> on the outside and the inside.
    /// </summary>
    private static IEnumerable<Model3D> Faces(GeometryVisual3D geometry, int surfaceId)
        => new[] { geometry.Surfaces, geometry.BackSurfaces }
            .SelectMany(group => group.Children.Where(x => GeometryVisual3D.GetSurfaceId(x) == surfaceId).Take(1));
}
