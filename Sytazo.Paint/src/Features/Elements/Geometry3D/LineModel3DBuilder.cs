/*
 * Builds a solid's edges as flat triangle strips that keep a fixed on-screen width, and rebuilds
 * them when the owner's projection changes. Each line model keeps its state in attached
 * properties: its points, its thickness, the cached visual-to-screen matrix with its inverse, and
 * whether it was found in sight. The refresh methods compare the owner's current projection with
 * the cached one, and rebuild only when it has changed and is invertible. They colour each line by
 * whether all its points pass the viewport's vertex visibility test. BuildMesh, AddSegment and
 * Widen make one quad per segment, widened on screen and then mapped back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public static class LineModel3DBuilder
    {
        /// <summary>
        /// Cached projection of the owning visual; until the first refresh a model reports the
        /// registered default, so that refresh rebuilds the mesh unless the owner's projection
        /// equals that default.
        /// </summary>
        public static readonly DependencyProperty VisualToScreenTransformProperty =
            DependencyProperty.RegisterAttached("VisualToScreenTransform", typeof(Matrix3D), typeof(LineModel3DBuilder), new PropertyMetadata(MathHelper.ZeroMatrix));

        public static void SetVisualToScreenTransform(Model3D element, Matrix3D value)
        {
            element.SetValue(VisualToScreenTransformProperty, value);
        }

        public static Matrix3D GetVisualToScreenTransform(Model3D element)
        {
            return (Matrix3D)element.GetValue(VisualToScreenTransformProperty);
        }

        /// <summary>
        /// Inverse of the cached projection, stored beside it so Widen can map widened screen
        /// points back without inverting the matrix for every vertex.
        /// </summary>
        public static readonly DependencyProperty ScreenToVisualTransformProperty =
            DependencyProperty.RegisterAttached("ScreenToVisualTransform", typeof(Matrix3D), typeof(LineModel3DBuilder), new PropertyMetadata(MathHelper.ZeroMatrix));

        public static void SetScreenToVisualTransform(Model3D element, Matrix3D value)
        {
            element.SetValue(ScreenToVisualTransformProperty, value);
        }

        public static Matrix3D GetScreenToVisualTransform(Model3D element)
        {
            return (Matrix3D)element.GetValue(ScreenToVisualTransformProperty);
        }

        public static readonly DependencyProperty Line3DThicknessProperty =
            DependencyProperty.RegisterAttached("Line3DThickness", typeof(double), typeof(LineModel3DBuilder), new PropertyMetadata(2.0));

        public static void SetLine3DThickness(DependencyObject element, double value)
        {
            element.SetValue(Line3DThicknessProperty, value);
        }

        public static double GetLine3DThickness(DependencyObject element)
        {
            return (double)element.GetValue(Line3DThicknessProperty);
        }

        /// <summary>
        /// Polyline points in the owner's 3D space; this property has no default value, and the
        /// refresh methods read it, so it must be set, as CreateLine3D(owner, ...) does.
        /// </summary>
        public static readonly DependencyProperty Line3DPointsProperty =
            DependencyProperty.RegisterAttached("Line3DPoints", typeof(Point3DCollection),
                typeof(LineModel3DBuilder), new PropertyMetadata());

        public static void SetLine3DPoints(DependencyObject element, Point3DCollection value)
        {
            element.SetValue(Line3DPointsProperty, value);
        }

        public static Point3DCollection GetLine3DPoints(DependencyObject element)
        {
            return (Point3DCollection)element.GetValue(Line3DPointsProperty);
        }

        /// <summary>
        /// The refresh methods write this onto the model's Geometry, not onto the model, so it has
        /// to be read from the mesh.
        /// </summary>
        public static readonly DependencyProperty Line3DIsVisibleProperty =
            DependencyProperty.RegisterAttached("Line3DIsVisible", typeof(bool), typeof(LineModel3DBuilder), new PropertyMetadata(true));

        public static void SetLine3DIsVisible(DependencyObject element, bool value)
        {
            element.SetValue(Line3DIsVisibleProperty, value);
        }

        public static bool GetLine3DIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(Line3DIsVisibleProperty);
        }

        public static readonly DependencyProperty GroupIdProperty =
            DependencyProperty.RegisterAttached("GroupId", typeof(int), typeof(LineModel3DBuilder), new PropertyMetadata(0));

        /// <summary>
        /// The group of edges a line belongs to, such as the rim of one face.
        /// </summary>
        public static void SetGroupId(DependencyObject element, int value)
        {
            element.SetValue(GroupIdProperty, value);
        }

        public static int GetGroupId(DependencyObject element)
        {
            return (int)element.GetValue(GroupIdProperty);
        }

        /// <summary>
        /// Lines whose points all pass the visibility test get the visible material and all others
        /// get the invisible one; every model built or refreshed here shares these two instances.
        /// </summary>
        public static Material DefaultVisibleMaterial = new DiffuseMaterial(Brushes.Black);
        public static Material DefaultInvisibleMaterial = new DiffuseMaterial(Brushes.LimeGreen);

        /// <summary>
        /// Builds the mesh straight from the given matrices but stores no points or transforms on
        /// the model, so a later refresh has nothing to rebuild from.
        /// </summary>
        public static GeometryModel3D CreateLine3D(Point3D start, Point3D end, double thickness, Matrix3D visualToScreen,
            Matrix3D screenToVisual)
        {
            var model = new GeometryModel3D
            {
                Geometry = BuildMesh(
                    new List<Point3D>
                    {
                        start,end
                    },
                    thickness, visualToScreen, screenToVisual),
                Material = DefaultVisibleMaterial
            };
            return model;
        }

        /// <summary>
        /// A straight edge of the given thickness on the screen whatever its depth.
        /// </summary>
        public static GeometryModel3D CreateConedLine3D(Point3D start, Point3D end, double thickness, Matrix3D visualToScreen,
            Matrix3D screenToVisual)
        {
            return CreateLine3D(start, end, thickness, visualToScreen, screenToVisual);
        }

        public static GeometryModel3D CreateLine3D(IList<Point3D> points, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            var model = new GeometryModel3D
            {
                Geometry = BuildMesh(points, thickness, visualToScreen, screenToVisual),
                Material = DefaultVisibleMaterial
            };
            return model;
        }

        /// <summary>
        /// Stores the points and thickness on the model and lets RefreshLine3DModel build the mesh;
        /// if the owner's projection equals the default or cannot be inverted, the model keeps the
        /// empty mesh made here.
        /// </summary>
        public static GeometryModel3D CreateLine3D(Visual3D owner, IList<Point3D> points, double thickness)
        {
            var mesh = new MeshGeometry3D();
            var model = new GeometryModel3D { Geometry = mesh, Material = DefaultVisibleMaterial };
            var linePoints = new Point3DCollection();
            foreach (var point in points)
            {
                linePoints.Add(point);
            }
            linePoints.Freeze();

            SetLine3DPoints(model, linePoints);
            SetLine3DThickness(model, thickness);

            RefreshLine3DModel(model, owner, Visual3DHelper.GetViewport3D(owner));
            return model;
        }

        /// <summary>
        /// 更新三维线图形模型
        /// </summary>
        /// <param name="owner">绑定属性父对象</param>
        /// <returns>true：强制升级，false：用缓存</returns>
        public static bool RefreshLine3DModel(GeometryModel3D model, Visual3D owner, Viewport3D viewport)
        {
            // Returns false without touching the model when the projection is unchanged, so
            // repeated refreshes of a view that has not moved do no work.
            if (UpdateVisualScreenTransforms(model, owner))
            {
                var linePoints = GetLine3DPoints(model);
                var thickness = GetLine3DThickness(model);
                var visualToScreen = GetVisualToScreenTransform(model);
                var screenToVisual = GetScreenToVisualTransform(model);

                // A line counts as visible only if every one of its points passes the test; one
                // hidden end gives the whole line the invisible material.
                var visible = linePoints.All(x =>
                    Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(viewport), x,
                        new MatrixTransform3D(visualToScreen)));
                model.Geometry = BuildMesh(linePoints, thickness, visualToScreen, screenToVisual);
                model.Material = visible ? DefaultVisibleMaterial : DefaultInvisibleMaterial;
                SetLine3DIsVisible(model.Geometry, visible);
                return true;
            }
            return false;
        }

        public static bool RefreshLine3DModels(IList<GeometryModel3D> models, Visual3D owner, Viewport3D viewport)
        {
            if (models == null || !models.Any())
            {
                return false;
            }
            // The first model stands in for the whole list: its cached projection alone decides
            // whether anything is rebuilt, so the list is treated as sharing one owner's
            // projection.
            var model = models.First();
            if (UpdateVisualScreenTransforms(model, owner))
            {
                var visualToScreen = GetVisualToScreenTransform(model);
                var screenToVisual = GetScreenToVisualTransform(model);

                var matrixTrans = new MatrixTransform3D(visualToScreen);
                // Each distinct point is tested once, because a solid's edges share corners: a
                // cube's 12 edges touch only 8 corners, so this takes 8 tests instead of 24.
                var visibles = new Dictionary<Point3D, bool>();
                foreach (var m in models)
                {
                    foreach (var pt in GetLine3DPoints(m))
                    {
                        if (!visibles.ContainsKey(pt))
                        {
                            visibles.Add(pt, Viewport3DHelper.IsVertexVisible(Viewport3DHelper.GetViewport3DVisual(viewport), pt,
                                matrixTrans));
                        }
                    }
                }

                foreach (var m in models)
                {
                    // UpdateVisualScreenTransforms cached the matrices on the first model only, so
                    // they are copied to every model here.
                    SetVisualToScreenTransform(m, visualToScreen);
                    SetScreenToVisualTransform(m, screenToVisual);

                    var linePoints = GetLine3DPoints(m);
                    var thickness = GetLine3DThickness(m);

                    var visible = linePoints.All(x => visibles[x]);

                    m.Geometry = BuildMesh(linePoints, thickness, visualToScreen, screenToVisual);
                    m.Material = visible ? DefaultVisibleMaterial : DefaultInvisibleMaterial;
                    SetLine3DIsVisible(m.Geometry, visible);
                }
                // 强制升级
                return true;
            }
            return false;
        }

        /// <summary>
        /// 所有建立三维图元模型的时候，应该去获取这次坐标变换
        /// </summary>
        private static bool UpdateVisualScreenTransforms(Model3D model, Visual3D owner)
        {
            var visualToScreen = Visual3DHelper.GetVisualToScreenTransform(owner);

            if (visualToScreen == GetVisualToScreenTransform(model))
            {
                return false;
            }

            // A projection that cannot be inverted leaves the cache as it was and reports no
            // change, so the next call tries again.
            if (visualToScreen.HasInverse)
            {
                // Matrix3D is a struct, so inverting this copy leaves visualToScreen unchanged.
                var screenToVisual = visualToScreen;
                screenToVisual.Invert();
                SetVisualToScreenTransform(model, visualToScreen);
                SetScreenToVisualTransform(model, screenToVisual);
                return true;
            }

            return false;
        }

        private static MeshGeometry3D BuildMesh(IList<Point3D> points, double thickness, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // Each of the n-1 segments adds four positions, both sides of each end, and two
            // triangles over them, so segments are separate quads with no joins. Three points give
            // 8 positions and 12 indices, and segment 1 uses the triangles (6,5,4) and (6,7,5).
            // Fewer than two points give an empty mesh.
            var halfThickness = thickness / 2;

            var positions = new Point3DCollection();

            for (var i = 0; i < points.Count - 1; i++)
            {
                //指定起点和终点坐标
                var start = points[i];
                var end = points[i + 1];

                AddSegment(positions, start, end, halfThickness, visualToScreen, screenToVisual);
            }

            positions.Freeze();

            var triangleIndices = new Int32Collection();

            for (var i = 0; i < points.Count - 1; i++)
            {
                // Indices 4i and 4i+1 are the two sides of the start, and 4i+2 and 4i+3 the two
                // sides of the end, in the order AddSegment adds them.
                triangleIndices.Add(i * 4 + 2);
                triangleIndices.Add(i * 4 + 1);
                triangleIndices.Add(i * 4);
                triangleIndices.Add(i * 4 + 2);
                triangleIndices.Add(i * 4 + 3);
                triangleIndices.Add(i * 4 + 1);
            }

            triangleIndices.Freeze();

            return new MeshGeometry3D { Positions = positions, TriangleIndices = triangleIndices };
        }

        private static void AddSegment(Point3DCollection positions, Point3D start, Point3D end, double halfThickness,
            Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // The direction is taken on the screen with depth dropped; its perpendicular (-y, x),
            // scaled by half the thickness, pushes both ends out to either side.
            var direction = end * visualToScreen - start * visualToScreen;
            direction.Z = 0;
            direction.Normalize();

            var delta = new Vector(-direction.Y, direction.X);
            delta *= halfThickness;

            Widen(start, delta, out var p0, out var p1, visualToScreen, screenToVisual);
            positions.Add(p0);
            positions.Add(p1);

            Widen(end, delta, out p0, out p1, visualToScreen, screenToVisual);
            positions.Add(p0);
            positions.Add(p1);
        }

        private static void Widen(Point3D pIn, Vector delta, out Point3D pOut1, out Point3D pOut2, Matrix3D visualToScreen, Matrix3D screenToVisual)
        {
            // In homogeneous screen space a point's on-screen X is X/W, so adding delta.X times W
            // moves it by exactly delta.X at any depth: W 2 and delta.X 1 add 2 to X, which
            // divides back to 1. Mapping back with the inverse and dividing by W then gives the 3D
            // point that projects to the widened spot.
            var p = (Point4D)pIn * visualToScreen;

            var p0 = p;
            p.X += delta.X * p.W;
            p.Y += delta.Y * p.W;
            p0.X -= delta.X * p0.W;
            p0.Y -= delta.Y * p0.W;

            p *= screenToVisual;
            p0 *= screenToVisual;

            pOut1 = new Point3D(p.X / p.W, p.Y / p.W, p.Z / p.W);
            pOut2 = new Point3D(p0.X / p0.W, p0.Y / p0.W, p0.Z / p0.W);
        }   
    }
}
