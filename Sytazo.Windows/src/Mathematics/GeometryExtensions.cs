namespace Sytazo.Windows.Mathematics.Geometries;

/// <summary>
/// 矩形、点和向量的几何扩展方法（<see cref="Geometry2D" /> 之外的）。
/// </summary>
public static class GeometryExtensions
{
    /// <summary>
    /// 判断矩形的位置或尺寸是否有 NaN。
    /// </summary>
    public static bool HasAnyNaN(this Rect rect)
        => double.IsNaN(rect.X) || double.IsNaN(rect.Y) || double.IsNaN(rect.Width) || double.IsNaN(rect.Height);

    /// <summary>
    /// 判断矩形是否为空，或宽和高都近似为 0。
    /// </summary>
    public static bool IsZeroSize(this Rect rect)
        => rect.IsEmpty || Nearly.Equals(rect.Width, 0) && Nearly.Equals(rect.Height, 0);

    /// <summary>
    /// 求两点之间的距离。
    /// </summary>
    public static double Distance(this Point point, Point other) => (other - point).Length;

    /// <summary>
    /// 把向量旋转指定角度（度）。
    /// </summary>
    public static Vector Rotate(this Vector vector, double angleInDegree) => Geometry2D.Rotate(vector, angleInDegree);
}
