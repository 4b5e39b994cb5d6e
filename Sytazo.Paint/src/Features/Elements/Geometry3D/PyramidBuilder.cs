/*
 * Builds a pyramid whose base is a regular polygon with sideCount corners around Center and whose
 * apex sits above it, then turns that shape into screen outlines, edge models, line projections
 * and plane projections. The constructor computes the corner positions and each face's vertex
 * index list, puts the base corners first and the apex last in Positions, and triangulates every
 * face into Indices. Bounds, edges and planes all walk the same face lists from PolygonIndices,
 * while ToLines works out its indices from the side count alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class PyramidBuilder : GeometryBuilder
{
    /// <summary>
    /// Kept only for ToLines, which derives base and apex indices from it instead of reading the
    /// face lists.
    /// </summary>
    private readonly int mySideCount;
    private readonly IReadOnlyList<Point3D> bottomPositions;

    public PyramidBuilder(Visual3D owner)
        : this(owner, 3, DefaultRadius, DefaultHeight)
    {
    }

    public PyramidBuilder(Visual3D owner, int sideCount, double radius, double height)
        : base(owner)
    {
        mySideCount = sideCount;

        var (bottomPositions, topPosition) = CalculatePositions(sideCount, radius, height, Center);
        this.bottomPositions = bottomPositions;
        TopPosition = topPosition;

        var (bottomIndices, sideIndicesList) = CalculateIndices(sideCount);
        BottomIndices = bottomIndices;
        SideIndicesList = sideIndicesList;

        // The apex is appended after the base corners so that its index equals sideCount, the
        // index the side triangles from CalculateIndices refer to.
        var countOfPositions = BottomPositions.Count;
        var allPositions = new List<Point3D>(1 + countOfPositions);
        allPositions.AddRange(BottomPositions);
        allPositions.Add(TopPosition);
        Positions = allPositions;

        var allIndices = new List<List<int>>();
        // The base face is an n-sided polygon and each side face is a triangle, and each one
        // becomes a separate triangle index list.
        allIndices.AddRange(PolygonIndices.Select(SurfaceModel3DBuilder.PolygonVertexIndicesToTriangleIndices));
        Indices = allIndices;
    }

    public IReadOnlyList<Point3D> BottomPositions => bottomPositions;

    public Point3D TopPosition { get; }

    public IReadOnlyList<int> BottomIndices { get; }

    public IReadOnlyList<IReadOnlyList<int>> SideIndicesList { get; }

    /// <summary>
    /// Yields sideCount + 1 faces, with the base first and then one triangle per side.
    /// </summary>
    public IEnumerable<IReadOnlyList<int>> PolygonIndices
    {
        get
        {
            var bottomIndices1 = BottomIndices;
            var sideIndicesList1 = SideIndicesList;
            return new[] { bottomIndices1 }.Concat(sideIndicesList1);
        }
    }

    public override Geometry UpdateBoundsGeometry()
    {
        var pathGeometry = new PathGeometry();
        // When no transform to the viewport is available, or there are no positions, an empty
        // geometry is returned.
        var transform = Owner.TransformToAncestor(Viewport);
        if (transform is not null
            && Positions.Count > 0)
        {
            var points = Positions
                .Select(x => transform.Transform(x))
                .ToArray();
            foreach (var polygonIndices in PolygonIndices)
            {
                pathGeometry.AddGeometry(new PathGeometry(new[]
                {
                    new PathFigure(points[polygonIndices[0]], new[]
                    {
                        new PolyLineSegment(polygonIndices.Skip(1).Select(x => points[x]), true)
                    }, true),
                }));
            }
        }

        return pathGeometry;
    }

    public override Model3DGroup ToEdges(double thickness)
    {
        var group = new Model3DGroup();
        var polygonIndex = 0;
        foreach (var polygonIndices in PolygonIndices)
        {
            // Numbers faces from 1, so the base is 1 and the sides are 2 to n + 1; CreateLine
            // receives this number.
            polygonIndex++;
            var countOfIndices = polygonIndices.Count;
            for (var i = 0; i < countOfIndices; i++)
            {
                var startIndex = polygonIndices[i];
                // The modulo closes each face; for the triangle [0, 1, 3], i = 2 joins vertex 3
                // back to 0.
                var endIndex = polygonIndices[(i + 1) % countOfIndices];
                var line = CreateLine(startIndex, endIndex, thickness, polygonIndex);
                group.Children.Add(new Model3DGroup { Children = new Model3DCollection { line } });
            }
        }

        return group;
    }

    public override IList<Line3DProjection> ToLines()
    {
        var lines = new List<Line3DProjection>();
        var polygonIndex = 0;
        // For each base corner i, one line goes to the apex at index mySideCount and one goes to
        // the next corner, so a three-sided pyramid yields 6 lines.
        for (var i = 0; i < mySideCount; i++)
        {
            polygonIndex++;
            lines.Add(CreateLine3DProjection(i, mySideCount, polygonIndex));
            lines.Add(CreateLine3DProjection(i, (i + 1) % mySideCount, polygonIndex));
        }

        return lines;
    }

    public override IList<Plane3DProjection> ToPlanes()
    {
        var list = new List<Plane3DProjection>();
        foreach (var polygonIndices in PolygonIndices)
        {
            var pointsList = polygonIndices.Select(x => Positions[x]).ToList();
            // A face needs at least three points to define a plane normal.
            if (pointsList.Count < 3)
                continue;

            var plane3DPosition = MathHelper.Center(pointsList);
            var plane2DPosition = TransformToScreen(plane3DPosition);
            var plane3DVector1 = pointsList[1] - pointsList[0];
            var plane3DVector2 = pointsList[2] - pointsList[0];
            // The normal's direction follows the face's vertex order, so the reversed base order
            // turns it the opposite way from the side normals.
            var plane3DNormal = Vector3D.CrossProduct(plane3DVector1, plane3DVector2);
            // Projecting Center and Center plus the normal and subtracting the two gives the
            // normal's direction on screen.
            var plane2DNormal = TransformToScreen((Center + plane3DNormal)) - TransformToScreen(Center);
            var points = pointsList.Select(TransformToScreen);
            var plane3DProjection = new Plane3DProjection(
                plane3DNormal,
                plane2DNormal,
                plane3DPosition,
                plane2DPosition,
                points);
            list.Add(plane3DProjection);
        }

        return list;
    }

    private static (IReadOnlyList<Point3D>, Point3D) CalculatePositions(int sideCount, double radius, double height, Point3D center)
    {
        var bottomPositions = new Point3D[sideCount];
        // With sideCount 4 the angle is π/2, so the corners lie at (r, −h/2, 0), (0, −h/2, −r),
        // (−r, −h/2, 0) and (0, −h/2, r), each shifted by center, and the apex is at (0, h/2, 0)
        // plus center.
        var angle = Math.PI * 2 / sideCount;
        var centerVector = (Vector3D)center;
        for (var i = 0; i < sideCount; i++)
        {
            var value = angle * i;
            var sin = Math.Sin(value);
            var cos = Math.Cos(value);
            bottomPositions[i] = new Point3D(radius * cos, height * -0.5, -radius * sin) + centerVector;
        }

        return (bottomPositions, new Point3D(0, height * 0.5, 0) + centerVector);
    }

    private static (IReadOnlyList<int>, IReadOnlyList<IReadOnlyList<int>>) CalculateIndices(int sideCount)
    {
        var bottomIndices = new List<int>();
        // For sideCount 3 the base becomes [2, 1, 0], and the sides become [0, 1, 3], [1, 2, 3]
        // and [2, 0, 3], with index 3 being the apex.
        bottomIndices.AddRange(Enumerable.Range(0, sideCount).ReverseAsEnumerable());

        var sideIndices = new List<IReadOnlyList<int>>();
        sideIndices.AddRange(Enumerable.Range(0, sideCount).Select(i => new[]
        {
            i,
            (i + 1) % sideCount,
            sideCount
        }));
        return (bottomIndices, sideIndices);
    }
}
