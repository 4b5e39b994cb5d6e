using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;


namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 管状结构的几何体创建器
/// </summary>
public class PipeBuilder : GeometryBuilder
{
    /// <summary>
    /// 管状结构三角面内部点坐标集
    /// </summary>
    private IList<Point3D> InnerTopPoints
    {
        get;
        set;
    }

    /// <summary>
    /// 管状结构三角面外部点坐标集
    /// </summary>
    private IList<Point3D> OutterTopPoints
    {
        get;
        set;
    }

    /// <summary>
    /// 管状结构面内部点坐标集
    /// </summary>
    private IList<Point3D> InnerBottomPoints
    {
        get;
        set;
    }

    /// <summary>
    /// 管状结构面外部点坐标集
    /// </summary>
    private List<Point3D> OutterBottomPoints
    {
        get;
        set;
    }

    /// <summary>
    /// Partial implementation of <see cref="GeometryBuilder.UpdateBoundsGeometry"/>.
    /// </summary>
    public override Geometry UpdateBoundsGeometry()
    {
        return new PathGeometry();
    }

    public override Model3DGroup ToEdges( double thickness )
    {
        return new Model3DGroup();
    }

    public override IList<Line3DProjection> ToLines()
    {
        return new List<Line3DProjection>();
    }

    public override IList<Plane3DProjection> ToPlanes()
    {
        return new List<Plane3DProjection>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PipeBuilder"/> class.
    /// </summary>
    /// <param name="owner">Owner of this builder.</param>
    public PipeBuilder( Visual3D owner )
        : this( owner, DefaultRadius * MathHelper.Half / 4, DefaultRadius, DefaultHeight / 4 )
    {
    }

    /// <summary>
    /// Creates a pipe structure with specified inner and outer radii, and height.
    /// </summary>
    /// <param name="owner">Owner of this builder.</param>
    /// <param name="innerRadius">Inner radius of the pipe.</param>
    /// <param name="outterRadius">Outer radius of the pipe.</param>
    /// <param name="height">Height of the pipe.</param>
    public PipeBuilder( Visual3D owner, double innerRadius, double outterRadius, double height )
        : base( owner )
    {
        // Positions must be filled before CalculateIndices, which derives the ring length from
        // Positions.Count.
        CalculatePositions( innerRadius, outterRadius, height );
        CalculateIndices();
    }


    /// <summary>
    /// Calculates the positions of the points to be used in building the pipe structure.
    /// </summary>
    /// <param name="innerRadius">Radius of the inner edge of the pipe.</param>
    /// <param name="outterRadius">Radius of the outer edge of the pipe.</param>
    /// <param name="height">Height of the pipe.</param>
    private void CalculatePositions( double innerRadius, double outterRadius, double height )
    {
        // Initialize additional positions
        double halfHeight = height * MathHelper.Half;
        // The tube is centred on its origin: top ring at +height/2, bottom ring at -height/2, so
        // height 4 gives y = 2 and y = -2.
        double negHalfHeight = -height * MathHelper.Half;

        // 设置管笔刷内部和外部顶部和底部坐标
        InnerTopPoints = new List<Point3D>();
        InnerBottomPoints = new List<Point3D>();
        OutterTopPoints = new List<Point3D>();
        OutterBottomPoints = new List<Point3D>();

        // Add new positions (inner top, inner bottom, outter top, and outter bottom)
        for( int i = 0; i <= Smoothness; i++ )
        {
            InnerTopPoints.Add( GetPointAtCircle( innerRadius, i, halfHeight ) );
            InnerBottomPoints.Add( GetPointAtCircle( innerRadius, i, negHalfHeight ) );
            OutterTopPoints.Add( GetPointAtCircle( outterRadius, i, halfHeight ) );
            OutterBottomPoints.Add( GetPointAtCircle( outterRadius, i, negHalfHeight ) );
        }

        //Re-Calculate position values if a custom center was set
        Point3D center = Center;
        // The offset is applied only when Center differs from the origin, since adding zero would
        // change nothing.
        if( center != new Point3D() )
        {
            //Inner Top
            for( int i = 0; i < InnerTopPoints.Count; i++ )
            {
                Point3D innerPoint = InnerTopPoints[i];
                // Point3D is a struct, so Offset changes a copy that must be written back into the
                // list.
                innerPoint.Offset( Center.X, Center.Y, Center.Z );
                InnerTopPoints[i] = innerPoint;
            }

            //Inner Bottom
            for( int i = 0; i < InnerBottomPoints.Count; i++ )
            {
                Point3D innerPoint = InnerBottomPoints[i];
                innerPoint.Offset( Center.X, Center.Y, Center.Z );
                InnerBottomPoints[i] = innerPoint;
            }

            //Outter Top
            for( int i = 0; i < OutterTopPoints.Count; i++ )
            {
                Point3D outterPoint = OutterTopPoints[i];
                outterPoint.Offset( Center.X, Center.Y, Center.Z );
                OutterTopPoints[i] = outterPoint;
            }

            //Outter Bottom
            for( int i = 0; i < OutterBottomPoints.Count; i++ )
            {
                Point3D outterPoint = OutterBottomPoints[i];
                outterPoint.Offset( Center.X, Center.Y, Center.Z );
                OutterBottomPoints[i] = outterPoint;
            }
        }

        //Update Positions with new positions
        Positions = new List<Point3D>();

        foreach( Point3D p in InnerTopPoints )
        {
            Positions.Add( p );
        }

        foreach( Point3D p in OutterTopPoints )
        {
            Positions.Add( p );
        }

        foreach( Point3D p in InnerBottomPoints )
        {
            Positions.Add( p );
        }

        foreach( Point3D p in OutterBottomPoints )
        {
            Positions.Add( p );
        }
    }

    /// <summary>
    /// Calculates the triangle indices of the pipe structure.
    /// </summary>
    private void CalculateIndices()
    {
        // Each ring has the same count, so a quarter of Positions is one ring; with Smoothness 3
        // that is 16 / 4 = 4 points.
        int lengthOfOne = Positions.Count / 4;

        List<int> innerTop = new();
        // 设置内部三角大小， 左上，左下，右上构成三角 内部点数量减一
        for( int i = 0; i < lengthOfOne - 1; i++ )
        {
            innerTop.Add( i );
            innerTop.Add( lengthOfOne + i );
            innerTop.Add( lengthOfOne + i + 1 );
            innerTop.Add( i );
            innerTop.Add( lengthOfOne + i + 1 );
            innerTop.Add( i + 1 );
        }


        List<int> innerBottom = new();
        // The bottom annulus runs backwards through the rings so its triangles wind opposite to
        // the top ones and face the other way.
        for( int i = lengthOfOne - 1; i > 0; i-- )
        {
            innerBottom.Add( 2 * lengthOfOne + i );
            innerBottom.Add( 3 * lengthOfOne + i );
            innerBottom.Add( 2 * lengthOfOne + i - 1 );
            innerBottom.Add( 2 * lengthOfOne + i - 1 );
            innerBottom.Add( 3 * lengthOfOne + i );
            innerBottom.Add( 3 * lengthOfOne + i - 1 );
        }

        List<int> leftTop = new();
        // This strip joins inner top to inner bottom, forming the inner wall.
        for( int i = 0; i < lengthOfOne - 1; i++ )
        {
            leftTop.Add( i );
            leftTop.Add( 2 * lengthOfOne + i );
            leftTop.Add( 2 * lengthOfOne + i + 1 );
            leftTop.Add( i );
            leftTop.Add( 2 * lengthOfOne + i + 1 );
            leftTop.Add( i + 1 );
        }

        List<int> rightBottom = new();

        // This strip joins outer top to outer bottom, forming the outer wall.
        for( int i = 0; i < lengthOfOne - 1; i++ )
        {
            rightBottom.Add( lengthOfOne + i );
            rightBottom.Add( 3 * lengthOfOne + i );
            rightBottom.Add( 3 * lengthOfOne + i + 1 );
            rightBottom.Add( lengthOfOne + i );
            rightBottom.Add( 3 * lengthOfOne + i + 1 );
            rightBottom.Add( lengthOfOne + i + 1 );
        }

        Indices = new List<List<int>>
        {
            innerTop,
            innerBottom,
            leftTop,
            rightBottom
        };
    }
}
