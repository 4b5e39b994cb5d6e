using System.Windows;

namespace Sytazo.Paint.Inks.Shapes;

/// <summary>
/// 带笔画宽度的点
/// </summary>
internal sealed class PointWithWidth
{
    public PointWithWidth(double x, double y, double width)
    {
        X = x;
        Y = y;
        Width = width;
    }

    public PointWithWidth(BasicPoint basicPoint) : this(basicPoint.X, basicPoint.Y, basicPoint.Width)
    {
    }

    public double X { get; }

    public double Y { get; }

    public double Width { get; }

    public Point Point => new Point(X, Y);
}

/// <summary>
/// 点的角度
/// </summary>
internal static class PointAngleExtensions
{
    /// <summary>
    /// 从 <paramref name="from"/> 指向 <paramref name="point"/> 的方向角，单位是度，取 y 轴向上，范围 (-180, 180]：
    /// 向右为 0，向上为 90，向下为 -90
    /// </summary>
    public static double GetDegreeAngleFrom(this Point point, Point from)
    {
        return Math.Atan2(from.Y - point.Y, point.X - from.X) * 180 / Math.PI;
    }
}
