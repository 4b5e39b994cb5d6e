/*
 * Builds WPF mesh models for polygon faces and for the side band between two outlines. Every model
 * gets a transparent diffuse material, and its position and index collections are frozen before
 * they are assigned. Bad input to the point-list overloads yields an empty mesh, while the
 * index-based overload throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public static class SurfaceModel3DBuilder
{
    public static GeometryModel3D CreateSurface(IList<Point3D> points, IList<int> indices)
    {
        var meshGeometry = new MeshGeometry3D();
        var model3D = new GeometryModel3D
        {
            Geometry = meshGeometry,
            Material = new DiffuseMaterial(Brushes.Transparent)
        };
        // Holds the original indices in first-seen order; an index's place in this list is its new
        // vertex number.
        var intList = new List<int>();
        var point3DCollection = new Point3DCollection();
        var int32Collection = new Int32Collection();
        foreach (var indice in indices)
        {
            // Reuses vertices already copied, so only referenced points enter the mesh. For
            // example, indices [5, 2, 5, 7] give positions p5, p2, p7 and triangle indices [0, 1,
            // 0, 2].
            var vertexIndex = intList.FindIndex(x => x == indice);
            if (vertexIndex >= 0)
            {
                int32Collection.Add(vertexIndex);
            }
            else
            {
                if (indice >= points.Count)
                    throw new ArgumentOutOfRangeException(nameof(indice));;

                point3DCollection.Add(new Point3D(points[indice].X, points[indice].Y, points[indice].Z));
                int32Collection.Add(intList.Count);
                intList.Add(indice);
            }
        }
        point3DCollection.Freeze();
        int32Collection.Freeze();
        meshGeometry.Positions        = point3DCollection;
        meshGeometry.TriangleIndices  = int32Collection;
        return model3D;
    }

    public static List<int> PolygonVertexIndicesToTriangleIndices(IReadOnlyList<int> indices)
    {
        if (indices == null)
            throw new ArgumentNullException(nameof(indices));;

        if (indices.Count < 3)
            throw new ArgumentException("The count of indices must be greater than or equal to 3.", nameof(indices));;

        var list = new List<int>();
        // Fans out from the first vertex: n indices give n - 2 triangles, so [a, b, c, d] becomes
        // [a, b, c, a, c, d]; this covers the polygon correctly only when it is convex.
        for (var i = 2; i < indices.Count; ++i)
        {
            list.Add(indices[0]);
            list.Add(indices[i - 1]);
            list.Add(indices[i]);
        }
        return list;
    }

    /// <summary>
    /// 从给定点转换得到三角形集
    /// </summary>
    public static GeometryModel3D CreateSurface(IList<Point3D> points)
    {
        var meshGeometry = new MeshGeometry3D();
        var surface = new GeometryModel3D
        {
            Geometry = meshGeometry, Material = new DiffuseMaterial(Brushes.Transparent)
        };
        // A null list or fewer than three points gives an empty mesh.
        if (points is not { Count: >= 3 })
            return surface;
        //triangleIndices是triangles，三个点索引为一个面
        var point3DCollection = new Point3DCollection();
        foreach (var point in points)
        {
            point3DCollection.Add(point);
        }

        var int32Collection = new Int32Collection();

        // The same fan over positions 0..n-1: a pentagon yields (0,1,2), (0,2,3) and (0,3,4).
        for (var i = 1; i < points.Count - 1; ++i)
        {
            int32Collection.Add(0);
            int32Collection.Add(i);
            int32Collection.Add(i + 1);
        }
        point3DCollection.Freeze();
        int32Collection.Freeze();
        meshGeometry.Positions        = point3DCollection;
        meshGeometry.TriangleIndices  = int32Collection;
        return surface;
    }

    /// <summary>
    /// 用于几何体侧面的获取
    /// </summary>
    public static GeometryModel3D CreateSurface(IList<Point3D> points1, IList<Point3D> points2)
    {
        var meshGeometry = new MeshGeometry3D();
        var surface = new GeometryModel3D
        {
            Geometry = meshGeometry, Material = new DiffuseMaterial(Brushes.Transparent)
        };
        if (points1 == null || points2 == null || points1.Count != points2.Count)
            return surface;
        var count = points1.Count;
        if (count < 2)
            return surface;
        var point3DCollection = new Point3DCollection();
        // Interleaves the outlines: points1[k] goes to position 2k and points2[k] to position 2k +
        // 1.
        for (var i = 0; i < count; ++i)
        {
            point3DCollection.Add(points1[i]);
            point3DCollection.Add(points2[i]);
        }
        //tessellation 镶嵌
        point3DCollection.Add(points1.First());
        // Repeating the first pair lets the last quad join the final pair back to the first,
        // closing the band.
        point3DCollection.Add(points2.First());
        var int32Collection = new Int32Collection();
        // There are 2·count + 2 positions, giving count quads of two triangles each. With 3 points
        // per outline, the last quad (i = 4) uses positions 4, 5, 7, 6: points1[2], points2[2],
        // points2[0] and points1[0].
        for (var i = 0; i < point3DCollection.Count - 2; i += 2)
        {
            // 构建两个三角形
            int32Collection.Add(i);
            int32Collection.Add(i + 1);
            int32Collection.Add(i + 3);

            int32Collection.Add(i);
            int32Collection.Add(i + 3);
            int32Collection.Add(i + 2);
        }
        point3DCollection.Freeze();
        int32Collection.Freeze();
        meshGeometry.Positions = point3DCollection;
        meshGeometry.TriangleIndices = int32Collection;
        return surface;
    }
}
