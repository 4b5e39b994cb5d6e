/*
 * Splits a WPF affine matrix into a scale vector, a rotation angle in degrees and a translation,
 * given the centers that the scale and the rotation use. MatrixToGroup takes the scales and the
 * angle from the matrix, rebuilds the scale-then-rotate part about those centers, and treats the
 * remaining offset as the translation.
 */
namespace Sytazo.Windows.Mathematics;

/// <summary>
/// 把仿射矩阵分解为“缩放、旋转、平移”三步。
/// </summary>
public static class TransformMatrix
{
    /// <summary>
    /// 分解时缩放和旋转所围绕的中心。旋转中心以未缩放的坐标给出，它随缩放一起移动。
    /// </summary>
    public readonly struct Centers
    {
        public Centers(Point scaleCenter, Point rotateCenter)
        {
            ScaleCenter = scaleCenter;
            RotateCenter = rotateCenter;
        }

        public Point ScaleCenter { get; }

        public Point RotateCenter { get; }

        /// <summary>
        /// 以原点缩放、以（缩放后的）矩形中心旋转。
        /// </summary>
        public static Centers ScaleAtZeroRotateAtCenter(Size size) => new(new Point(), new Point(size.Width / 2, size.Height / 2));
    }

    /// <summary>
    /// 把矩阵分解为：先以缩放中心缩放，再以（缩放后的）旋转中心旋转，最后平移。倾斜无法表示，会被忽略。
    /// </summary>
    /// <returns>缩放比例、旋转角度（度）和平移量。</returns>
    public static (Vector Scale, double Angle, Vector Translate) MatrixToGroup(Matrix matrix, Centers centers)
    {
        // Each row's length is the scale on that axis. For example, M11 = 0 and M12 = 2 give
        // scaleX = 2.
        var scaleX = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);
        var scaleY = Math.Sqrt(matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22);
        // A negative determinant means there is a reflection. It is kept as a negative Y scale,
        // and the angle still comes from the first row alone.
        if (matrix.Determinant < 0)
        {
            scaleY = -scaleY;
        }

        var angle = Math.Atan2(matrix.M12, matrix.M11) * 180 / Math.PI;
        var scaleRotate = Matrix.Identity;
        scaleRotate.ScaleAt(scaleX, scaleY, centers.ScaleCenter.X, centers.ScaleCenter.Y);
        // The rotation center moves with the scale, so it must be mapped through the scale before
        // the rotation is added.
        var rotateCenter = scaleRotate.Transform(centers.RotateCenter);
        scaleRotate.RotateAt(angle, rotateCenter.X, rotateCenter.Y);
        // The translation is the matrix offset minus the point the origin maps to under scale and
        // rotation. An identity matrix with offset (10, 5) and centers at the origin gives (10,
        // 5).
        var translate = new Point(matrix.OffsetX, matrix.OffsetY) - scaleRotate.Transform(new Point());
        return (new Vector(scaleX, scaleY), angle, translate);
    }
}
