using System.Windows;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示基础点位。
/// </summary>
/// <param name="InputPoint">输入采样点。</param>
/// <param name="Width">点位附近书写的笔画宽度。</param>
/// <param name="DeltaT">距离上一个点位的时间的时间戳。</param>
/// <param name="SmoothSpeed">平滑后的书写速度。</param>
internal record BasicPoint(InkPoint InputPoint, double Width = 0, int DeltaT = 0, double SmoothSpeed = 0)
{
    /// <summary>
    /// 获取输入采样点。
    /// </summary>
    public InkPoint InputPoint { get; init; } = InputPoint;

    /// <summary>
    /// 获取点位附近书写的笔画宽度。
    /// </summary>
    public double Width { get; init; } = Width;

    /// <summary>
    /// 距离上一个点位的时间的时间戳。
    /// </summary>
    public int DeltaT { get; init; } = DeltaT;

    /// <summary>
    /// 获取平滑后的书写速度。
    /// </summary>
    public double SmoothSpeed { get; init; } = SmoothSpeed;

    /// <summary>
    /// 获取点位的二维坐标。
    /// </summary>
    public Point Point => InputPoint.Point;

    /// <summary>
    /// 获取点位的二维坐标的 x 值。
    /// </summary>
    public double X => Point.X;

    /// <summary>
    /// 获取点位的二维坐标的 y 值。
    /// </summary>
    public double Y => Point.Y;

    /// <summary>
    /// 获取输入采样点的时间戳。
    /// </summary>
    public int Timestamp => InputPoint.Timestamp;

    /// <summary>
    /// 获取输入采样点的压力值。
    /// </summary>
    public double Pressure => InputPoint.Pressure;

    /// <summary>
    /// 获取笔迹宽度的一半。
    /// </summary>
    public double HalfWidth => Width / 2;
}
