using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// The camera maths of a 3D viewport: world points to screen pixels and back, and what is in sight.
/// </summary>
public static class Viewport3DHelper
{
    /// <summary>
    /// Depth by which a point may lie behind the surface that is hit and still count as on it.
    /// </summary>
    private const double DepthTolerance = 1e-5;

    public static Viewport3DVisual GetViewport3DVisual(Viewport3D viewport) =>
        viewport != null && VisualTreeHelper.GetChildrenCount(viewport) > 0
            ? VisualTreeHelper.GetChild(viewport, 0) as Viewport3DVisual
            : null;

    /// <summary>
    /// World coordinates to screen pixels (depth in Z): the camera's view, its projection, then the
    /// viewport's size. Without a camera or a size it is <see cref="MathHelper.ZeroMatrix"/>.
    /// </summary>
    public static Matrix3D GetWorldToScreenTransform(Viewport3DVisual viewportVisual)
    {
        var size = viewportVisual.Viewport.Size;
        if (viewportVisual.Camera is not ProjectionCamera camera || size.IsEmpty || size.Width <= 0 || size.Height <= 0)
        {
            return MathHelper.ZeroMatrix;
        }

        var matrix = GetViewMatrix(camera);
        matrix.Append(GetProjectionMatrix(camera, size.Width / size.Height));
        matrix.Append(new Matrix3D(size.Width / 2, 0, 0, 0, 0, -size.Height / 2, 0, 0, 0, 0, 1, 0,
            size.Width / 2, size.Height / 2, 0, 1));
        return matrix;
    }

    /// <summary>
    /// The near and far points, in world coordinates, under a point of the viewport; false when
    /// the camera maps nothing there.
    /// </summary>
    public static bool Point2DtoPoint3D(Viewport3D viewport, Point pointIn, out Point3D pointNear, out Point3D pointFar)
    {
        pointNear = new Point3D();
        pointFar = new Point3D();
        var viewportVisual = GetViewport3DVisual(viewport);
        if (viewportVisual == null)
        {
            return false;
        }

        var matrix = GetWorldToScreenTransform(viewportVisual);
        if (!matrix.HasInverse)
        {
            return false;
        }

        matrix.Invert();
        pointNear = matrix.Transform(new Point3D(pointIn.X, pointIn.Y, 0));
        pointFar = matrix.Transform(new Point3D(pointIn.X, pointIn.Y, 1));
        return true;
    }

    /// <summary>
    /// Where the line of sight through a point of the viewport meets the plane through
    /// <paramref name="position"/> with the given normal; null when it never does.
    /// </summary>
    public static Point3D? UnProject(Viewport3D viewport, Point point, Point3D position, Vector3D normal)
    {
        if (!Point2DtoPoint3D(viewport, point, out var near, out var far))
        {
            return null;
        }

        return new Ray3D(near, far - near).PlaneIntersection(position, normal);
    }

    /// <summary>
    /// Whether a point, taken to the screen by <paramref name="transform"/>, is in sight: no
    /// surface lies in front of it.
    /// </summary>
    public static bool IsVertexVisible(Viewport3DVisual viewportVisual, Point3D point, Transform3D transform)
    {
        if (viewportVisual == null)
        {
            return true;
        }

        var screen = transform.Transform(point);
        var nearest = double.MaxValue;
        VisualTreeHelper.HitTest(viewportVisual, null, result =>
        {
            if (result is RayMeshGeometry3DHitTestResult hit)
            {
                nearest = Math.Min(nearest, transform.Transform(hit.PointHit).Z);
            }

            return HitTestResultBehavior.Continue;
        }, new PointHitTestParameters(new Point(screen.X, screen.Y)));
        return nearest >= screen.Z - DepthTolerance;
    }

    /// <summary>
    /// World to camera coordinates: the camera at the origin looking down -Z with Y up.
    /// </summary>
    private static Matrix3D GetViewMatrix(ProjectionCamera camera)
    {
        var z = -camera.LookDirection;
        z.Normalize();
        var x = Vector3D.CrossProduct(camera.UpDirection, z);
        x.Normalize();
        var y = Vector3D.CrossProduct(z, x);
        var position = (Vector3D)camera.Position;
        var view = new Matrix3D(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
            -Vector3D.DotProduct(x, position), -Vector3D.DotProduct(y, position), -Vector3D.DotProduct(z, position), 1);
        if (camera.Transform is { } cameraTransform && cameraTransform.Value.HasInverse)
        {
            var inverse = cameraTransform.Value;
            inverse.Invert();
            inverse.Append(view);
            return inverse;
        }

        return view;
    }

    /// <summary>
    /// Camera coordinates to the unit cube, with depth 0 at the near plane and 1 at the far one.
    /// </summary>
    private static Matrix3D GetProjectionMatrix(ProjectionCamera camera, double aspectRatio)
    {
        var near = camera.NearPlaneDistance;
        var far = camera.FarPlaneDistance;
        if (camera is PerspectiveCamera perspective)
        {
            var xScale = 1 / Math.Tan(MathHelper.DegreesToRadians(perspective.FieldOfView) / 2);
            var m33 = double.IsInfinity(far) ? -1 : far / (near - far);
            var m43 = double.IsInfinity(far) ? -near : near * far / (near - far);
            return new Matrix3D(xScale, 0, 0, 0, 0, xScale * aspectRatio, 0, 0, 0, 0, m33, -1, 0, 0, m43, 0);
        }

        var width = ((OrthographicCamera)camera).Width;
        var depth = double.IsInfinity(far) ? 0 : 1 / (near - far);
        return new Matrix3D(2 / width, 0, 0, 0, 0, 2 / width * aspectRatio, 0, 0, 0, 0, depth, 0,
            0, 0, near * depth, 1);
    }
}
