using Sytazo.Mathematics;

namespace Sytazo.Windows.Mathematics.Geometries;

/// <summary>
/// 矩形、尺寸和点的几何扩展方法，计算见 <see cref="Geometry2D" />。
/// </summary>
public static class GeometryExtensions
{
    /// <inheritdoc cref="Geometry2D.Center" />
    public static Point Center(this Rect rect) => Geometry2D.Center(rect);

    /// <inheritdoc cref="Geometry2D.FillInto" />
    public static Rect FillInto(this Rect innerRect, Rect outerRect, RectStretch stretch = RectStretch.Uniform)
        => Geometry2D.FillInto(innerRect, outerRect, stretch);

    public static Rect AlignTo(this Rect rect, Rect alignedRect, RectHorizontalAlignment horizontalAlignment)
        => Geometry2D.AlignTo(rect, alignedRect, horizontalAlignment);

    public static Rect AlignTo(this Rect rect, Rect alignedRect, RectVerticalAlignment verticalAlignment)
        => Geometry2D.AlignTo(rect, alignedRect, verticalAlignment);

    public static Rect AlignTo(this Rect rect, Rect alignedRect, AlignmentSettings alignment)
        => Geometry2D.AlignTo(rect, alignedRect, alignment);

    public static Size UniformSetWidth(this Size size, double width) => Geometry2D.UniformSetWidth(size, width);

    public static Rect UniformSetWidth(this Rect rect, double width) => Geometry2D.UniformSetWidth(rect, width);

    public static Size UniformSetHeight(this Size size, double height) => Geometry2D.UniformSetHeight(size, height);

    public static Rect UniformSetHeight(this Rect rect, double height) => Geometry2D.UniformSetHeight(rect, height);

    /// <summary>
    /// 求两点之间的距离。
    /// </summary>
    public static double Distance(this Point point, Point other) => (other - point).Length;

    /// <summary>
    /// 把向量旋转指定角度（度）。
    /// </summary>
    public static Vector Rotate(this Vector vector, double angleInDegree) => Geometry2D.Rotate(vector, angleInDegree);
}
