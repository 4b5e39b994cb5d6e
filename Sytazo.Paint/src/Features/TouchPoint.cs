using System.Windows;

namespace Sytazo.Paint.Features;

/// <summary>
/// 表示一个记录的触控点。
/// </summary>
internal class TouchPoint
{
    /// <summary>
    /// 初始化<see cref="TouchPoint"/>的新实例。
    /// </summary>
    /// <param name="timestamp">时间戳。</param>
    /// <param name="position">位置。</param>
    public TouchPoint(DateTime timestamp, Point position)
    {
        // Stores the time a point was sampled; ScaleGestureTester uses it to discard points
        // outside its recent window.
        Timestamp = timestamp;
        Position = position;
    }

    /// <summary>
    /// 获得或设置时间戳。
    /// </summary>
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// 获得或设置位置。
    /// </summary>
    public Point Position { get; set; }
}
