namespace Sytazo.Windows.Mathematics;

/// <summary>
/// <see cref="Nearly" /> 的扩展方法写法。
/// </summary>
public static class NearlyExtensions
{
    /// <inheritdoc cref="Nearly.Equals(double, double, double)" />
    public static bool Nearly(this double d1, double d2, double tolerance = 1E-5) => Mathematics.Nearly.Equals(d1, d2, tolerance);

    /// <inheritdoc cref="Nearly.Equals(Point, Point, double)" />
    public static bool Nearly(this Point p1, Point p2, double tolerance = 1E-5) => Mathematics.Nearly.Equals(p1, p2, tolerance);

    /// <inheritdoc cref="Nearly.Equals(Vector, Vector, double)" />
    public static bool Nearly(this Vector v1, Vector v2, double tolerance = 1E-5) => Mathematics.Nearly.Equals(v1, v2, tolerance);

    /// <inheritdoc cref="Nearly.Equals(Rect, Rect, double)" />
    public static bool Nearly(this Rect r1, Rect r2, double tolerance = 1E-5) => Mathematics.Nearly.Equals(r1, r2, tolerance);

    /// <inheritdoc cref="Nearly.Equals(Size, Size, double)" />
    public static bool Nearly(this Size s1, Size s2, double tolerance = 1E-5) => Mathematics.Nearly.Equals(s1, s2, tolerance);
}
