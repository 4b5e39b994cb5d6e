/*
 * Builds WPF camera matrices by hand: a view matrix from the camera's position and directions, a
 * projection matrix for each camera kind, and their product as one world-to-clip transform.
 * GetTotalTransform appends the inverse camera Transform, then GetViewMatrix, then the
 * type-dispatching GetProjectionMatrix. Aspect ratio is viewport width over height, and any other
 * camera type throws ArgumentException.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public static class CameraHelper
{
    public static Matrix3D GetTotalTransform(this Camera camera, double aspectRatio)
    {
        if (camera == null)
            throw new ArgumentNullException(nameof(camera));

        var matrix = Matrix3D.Identity;

        if (camera.Transform != null)
        {
            // The camera's Transform moves the camera, so scene points need its inverse; a
            // singular matrix, such as a zero scale, cannot be inverted and throws.
            var value = camera.Transform.Value;
            if (!value.HasInverse)
                throw new Exception("Irreversible Camera.Transform.");

            value.Invert();
            matrix.Append(value);
        }

        // Append multiplies on the right and WPF transforms row vectors, so points go through the
        // inverse transform, then the view, then the projection.
        matrix.Append(camera.GetViewMatrix());
        matrix.Append(camera.GetProjectionMatrix(aspectRatio));
        
        return matrix;
    }

    public static Matrix3D GetProjectionMatrix(this Camera camera, double aspectRatio)
    {
        if (camera == null)
            throw new ArgumentNullException(nameof(camera));

        if (camera is PerspectiveCamera perspectiveCamera)
            return perspectiveCamera.GetProjectionMatrix(aspectRatio);
        if (camera is OrthographicCamera orthographicCamera)
            return orthographicCamera.GetProjectionMatrix(aspectRatio);
        if (camera is MatrixCamera matrixCamera)
            return matrixCamera.ProjectionMatrix;
        
        throw new ArgumentException("Unknown camera type '" + camera.GetType().FullName + "'.");
    }

    public static Matrix3D GetProjectionMatrix(this PerspectiveCamera camera, double aspectRatio)
    {
        var radians = MathHelper.DegreesToRadians(camera.FieldOfView);
        var nearPlaneDistance = camera.NearPlaneDistance;
        var farPlaneDistance = camera.FarPlaneDistance;
        var xscale = 1.0 / Math.Tan(radians / 2.0);

        // FieldOfView is horizontal and in degrees: 90° gives xscale 1/tan(45°) = 1, and at aspect
        // 2 the vertical scale is 2.
        var yscale = aspectRatio * xscale;

        // Maps view depth -near..-far to 0..1 after the divide by w. For example, near 1 and far
        // 10 give m33 = m43 = -10/9, so z = -1 maps to 0 and z = -10 maps to 1; an infinite far
        // plane uses the limit -1.
        var m33 = double.IsPositiveInfinity(camera.FarPlaneDistance) ? -1.0 : farPlaneDistance / (nearPlaneDistance - farPlaneDistance);

        var m43 = nearPlaneDistance * m33;

        return new Matrix3D(
            xscale, 0.0, 0.0, 0.0, 
            0.0, yscale, 0.0, 0.0, 
            0.0, 0.0, m33, -1.0, 
            0.0, 0.0, m43, 0.0);
    }

    public static Matrix3D GetProjectionMatrix(this OrthographicCamera camera, double aspectRatio)
    {
        var width = camera.Width;
        // Height follows from width and aspect: width 12 at aspect 2 gives height 6, so the x and
        // y scales are 1/6 and 1/3.
        var h1 = width / aspectRatio;
        var nearPlaneDistance = camera.NearPlaneDistance;

        var farPlaneDistance = camera.FarPlaneDistance;
        if (double.IsPositiveInfinity(farPlaneDistance))
        {
            // An infinite far plane is replaced by a finite one so the depth scale stays non-zero;
            // near 0 makes it 0 and m33 then divides by zero.
            farPlaneDistance = nearPlaneDistance * 100000;
        }

        // Depth is linear: near 1 and far 11 give m33 = m43 = -0.1, so z = -1 maps to 0 and z =
        // -11 maps to 1.
        var m33 = 1.0 / (nearPlaneDistance - farPlaneDistance);
        var m43 = nearPlaneDistance * m33;

        return new Matrix3D(
            2.0 / width, 0.0, 0.0, 0.0, 
            0.0, 2.0 / h1, 0.0, 0.0,
            0.0, 0.0, m33, 0.0, 
            0.0, 0.0, m43, 1.0);
    }

    public static Matrix3D GetViewMatrix(this Camera camera)
    {
        if (camera == null)
            throw new ArgumentNullException(nameof(camera));

        // ProjectionCamera的View矩阵可以更有效地计算
        if (camera is ProjectionCamera projectionCamera)
            return projectionCamera.GetViewTransform();
        if (camera is MatrixCamera matrixCamera)
            return matrixCamera.ViewMatrix;

        throw new ArgumentException("Unkonwn camera type '" + camera.GetType().FullName + "'.");
    }

    public static Matrix3D GetViewTransform(this ProjectionCamera camera)
    {
        // 根据lookDirection和upDirection计算
        var zAxis = -camera.LookDirection;
        zAxis.Normalize();
        // If UpDirection is parallel to LookDirection, this cross product is zero and the basis
        // degenerates.
        var xAxis = Vector3D.CrossProduct(camera.UpDirection, zAxis);
        xAxis.Normalize();
        var yAxis = Vector3D.CrossProduct(zAxis, xAxis);
        var position = (Vector3D)camera.Position;
        // Each axis projection of the position is negated, so the camera position lands on the
        // view origin; the axes fill the columns, which rotates world coordinates into the camera
        // frame.
        var offsetX = -Vector3D.DotProduct(xAxis, position);
        var offsetY = -Vector3D.DotProduct(yAxis, position);
        var offsetZ = -Vector3D.DotProduct(zAxis, position);

        return new Matrix3D(
            xAxis.X, yAxis.X, zAxis.X, 0.0,
            xAxis.Y, yAxis.Y, zAxis.Y, 0.0,
            xAxis.Z, yAxis.Z, zAxis.Z, 0.0, 
            offsetX, offsetY, offsetZ, 1.0);
    }
}
