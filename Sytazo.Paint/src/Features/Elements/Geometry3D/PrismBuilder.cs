/*
 * Builds a closed prism whose bottom and top rings each hold sideCount vertices on a circle around
 * Center, stored bottom first so that vertex i sits directly below vertex i + sideCount. The
 * constructor computes positions and per-face vertex loops once, then flattens the positions and
 * triangulates every face into Indices. PolygonIndices is the shared face list that bounds
 * geometry, edge models and plane projections walk, while ToLines works from the index layout
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Prism Builder, Builds prisms <see cref="GeometryBuilder"/>.
/// </summary>
public class PrismBuilder : GeometryBuilder
{
    /// <summary>
    /// Drives the whole index layout: bottom vertices are 0..sideCount-1 and top vertices are
    /// sideCount..2*sideCount-1.
    /// </summary>
    private readonly int sideCount;

    private readonly IReadOnlyList<Point3D> bottomPositions;

    private readonly IReadOnlyList<Point3D> topPositions;

    private readonly IReadOnlyList<int> bottomIndices;

    private readonly IReadOnlyList<int> topIndices;

    private readonly IReadOnlyList<IReadOnlyList<int>> sideIndicesList;

    /// <summary>
    /// Initializes a new instance of the <see cref="PrismBuilder"/> class.
    /// </summary>
    /// <param name="owner">The owning Visual3D.</param>
    public PrismBuilder( Visual3D owner )
        : this( owner, 3, DefaultRadius, DefaultHeight )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PrismBuilder"/> class,
    /// using the specified owner, side count, radius, and height values.
    /// </summary>
    /// <param name="owner">The owner parameter.</param>
    /// <param name="sideCount">The side count parameter.</param>
    /// <param name="radius">The radius parameter.</param>
    /// <param name="height">The height parameter.</param>
    public PrismBuilder( Visual3D owner, int sideCount, double radius, double height )
        : base( owner )
    {
        // The fields must be assigned before BottomPositions, TopPositions and PolygonIndices are
        // read below, because those members only return these fields.
        this.sideCount    = sideCount;
        ( bottomPositions, topPositions ) = CalculatePositions( sideCount, radius, height, Center );
        ( bottomIndices, topIndices, sideIndicesList ) = CalculateIndices( sideCount );

        var bottom = BottomPositions;
        var top    = TopPositions;
        // With sideCount 3 this gives Positions = [b0, b1, b2, t0, t1, t2].
        var positions       = new List<Point3D>( bottom.Count + top.Count );
        positions.AddRange( bottom );
        positions.AddRange( top );
        Positions = positions;

        var indices = new List<List<int>>();
        // Each face loop becomes its own triangle index list, so Indices holds 2 + sideCount
        // lists: bottom cap, top cap, then one per side.
        indices.AddRange( PolygonIndices.Select( SurfaceModel3DBuilder.PolygonVertexIndicesToTriangleIndices ) );
        Indices = indices;
    }

    /// <summary>
    /// Gets the bottom positions.
    /// </summary>
    public IReadOnlyList<Point3D> BottomPositions => bottomPositions;

    /// <summary>
    /// Gets the top positions.
    /// </summary>
    public IReadOnlyList<Point3D> TopPositions => topPositions;

    /// <summary>
    /// Gets the bottom indices.
    /// </summary>
    public IReadOnlyList<int> BottomIndices => bottomIndices;

    /// <summary>
    /// Gets the top indices.
    /// </summary>
    public IReadOnlyList<int> TopIndices => topIndices;

    /// <summary>
    /// Get the list of indices for the sides.
    /// </summary>
    public IReadOnlyList<IReadOnlyList<int>> SideIndicesList => sideIndicesList;

    /// <summary>
    /// Gets the polygon indices.
    /// </summary>
    public IEnumerable<IReadOnlyList<int>> PolygonIndices
    {
        get
        {
            IReadOnlyList<int> bottom = BottomIndices;
            IReadOnlyList<int> top    = TopIndices;
            var          sides  = SideIndicesList;

            int index = 0;
            // Slot order is bottom, top, then every side; a fresh array is built on each get, so
            // callers that loop twice rebuild it.
            var polygonIndices = new IReadOnlyList<int>[2 + sides.Count];
            polygonIndices[index] = bottom;
            ++index;
            polygonIndices[index] = top;
            ++index;
            foreach( IReadOnlyList<int> side in sides )
            {
                polygonIndices[index] = side;
                ++index;
            }

            return Array.AsReadOnly( polygonIndices );
        }
    }

    /// <summary>
    /// Partial implementation of <see cref="GeometryBuilder.UpdateBoundsGeometry"/>.
    /// </summary>
    public override Geometry UpdateBoundsGeometry()
    {
        var pathGeometry = new PathGeometry();

        GeneralTransform3DTo2D? transform = Owner.TransformToAncestor( Viewport );
        // With no 3D-to-2D transform or no vertices there is nothing to outline, so an empty
        // geometry is returned.
        if( transform == null || Positions.Count <= 0 )
        {
            return pathGeometry;
        }

        // Every vertex is projected once and faces index into this array by position index.
        Point[] points = Positions.Select( x => transform.Transform( x ) ).ToArray();
        foreach( IReadOnlyList<int> polygon in PolygonIndices )
        {
            // Each face becomes a closed figure starting at its first vertex with the remaining
            // vertices as one polyline, e.g. the side loop [0, 1, 4, 3] when sideCount is 3.
            pathGeometry.AddGeometry( new PathGeometry( new[] { new PathFigure( points[polygon[0]], new[] { new PolyLineSegment( polygon.Skip( 1 ).Select( x => points[x] ), true ) }, true ) } ) );
        }

        return pathGeometry;
    }

    public override Model3DGroup ToEdges( double thickness )
    {
        var model3DGroup = new Model3DGroup();
        // The counter is raised once per face, so all edges of face k get the value k starting at
        // 1; an edge shared by two faces is emitted once for each of them.
        int       normal  = 0;
        foreach( IReadOnlyList<int> polygon in PolygonIndices )
        {
            ++normal;
            for( int line = 0; line < polygon.Count; line++ )
            {
                // The modulo closes the loop, joining the last vertex back to the first.
                GeometryModel3D lineModel = CreateLine( polygon[line], polygon[( line + 1 ) % polygon.Count], thickness, normal );
                model3DGroup.Children.Add( new Model3DGroup { Children = new Model3DCollection { lineModel } } );
            }
        }

        return model3DGroup;
    }

    public override IList<Line3DProjection> ToLines()
    {
        var lines  = new List<Line3DProjection>();

        int block = 0;
        for( int line = 0; line < sideCount; line++ )
        {
            ++block;
            lines.Add( CreateLine3DProjection( line, line + sideCount, block ) );

            lines.Add( CreateLine3DProjection( line, ( line + 1 ) % sideCount, block ) );
            lines.Add( CreateLine3DProjection( line + sideCount, ( line + 1 ) % sideCount + sideCount, block ) );
        }

        return lines;
    }

    public override IList<Plane3DProjection> ToPlanes()
    {
        var planes = new List<Plane3DProjection>();
        foreach( IReadOnlyList<int> polygon in PolygonIndices )
        {
            var positions = polygon.Select( x => Positions[x] ).ToList();
            // A normal needs two edge vectors from three vertices, so caps of a prism with fewer
            // than three sides are skipped.
            if( positions.Count < 3 )
            {
                continue;
            }

            Point3D position = MathHelper.Center( positions );
            Point   location = TransformToScreen( position );

            // The normal comes from the first three vertices and is not normalized. With sideCount
            // 4 the top cap gives (0, 2r², 0), pointing up, and side 0 gives (rh, 0, -rh),
            // pointing outward, so every face normal faces away from the prism.
            Vector3D v1 = positions[1] - positions[0];
            Vector3D v2 = positions[2] - positions[0];

            Vector3D normal  = Vector3D.CrossProduct( v1, v2 );
            // Projecting Center and Center + normal and subtracting gives the normal's on-screen
            // direction, measured from the prism center rather than from the face.
            var direction     = TransformToScreen( Center + normal ) - TransformToScreen( Center );

            IEnumerable<Point> points = positions.Select( TransformToScreen );
            var       plane  = new Plane3DProjection( normal, direction, position, location, points );
            planes.Add( plane );
        }

        return planes;
    }

    private static ( IReadOnlyList<Point3D> Bottom, IReadOnlyList<Point3D> Top ) CalculatePositions(
        int     sideCount,
        double  radius,
        double  height,
        Point3D center )
    {
        var bottomPositions = new Point3D[sideCount];
        var topPositions    = new Point3D[sideCount];
        // Angle step between vertices, e.g. sideCount 4 gives π/2, placing vertices at 0, π/2, π
        // and 3π/2.
        double degree        = Math.PI * 2 / sideCount;

        // 将中心切换出来就是向量
        var offset = (Vector3D)center;
        for( int side = 0; side < sideCount; side++ )
        {
            double angle    = degree * side;
            double sinc     = Math.Sin( angle );
            double cosc     = Math.Cos( angle );
            // Angles run from +X toward -Z because z is -radius·sin; the bottom ring sits at y =
            // -height/2 and the top ring at +height/2, both moved by the center offset.
            bottomPositions[side] = new Point3D( radius * cosc, height * -0.5, -radius * sinc ) + offset;
            topPositions[side]    = new Point3D( radius * cosc, height * 0.5, -radius * sinc ) + offset;
        }

         return ( bottomPositions, topPositions );
    }

    private static ( IReadOnlyList<int> Bottom, IReadOnlyList<int> Top, IReadOnlyList<IReadOnlyList<int>> Sides ) CalculateIndices(
        int sideCount )
    {
        // The bottom loop is reversed so its winding, and thus its normal, is opposite to the top
        // cap. For sideCount 3: bottom [2,1,0], top [3,4,5], and side 2 is [2, 0, 3, 5].
        var bottomIndices = Enumerable.Range( 0, sideCount ).ReverseAsEnumerable().ToList().AsReadOnly();
        var topIndices    = Enumerable.Range( sideCount, sideCount ).ToList().AsReadOnly();
        var sideIndices =
            Enumerable.Range( 0, sideCount )
                      .Select<int, IReadOnlyList<int>>(
                          i =>
                              Array.AsReadOnly(
                                  new[]
                                  {
                                      i,
                                      ( i + 1 ) % sideCount,
                                      ( i + 1 ) % sideCount + sideCount,
                                      i + sideCount
                                  } ) )
                      .ToList()
                      .AsReadOnly();
        return ( bottomIndices, topIndices, sideIndices );
    }
}
