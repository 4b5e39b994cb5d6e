/*
 * Holds one input sample of a stroke being beautified, which is immutable once built, and one
 * outline point that the beautifier outputs, with a settable position, ink id and width.
 */
using System.Windows;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 美化笔迹的一个输入采样点
/// </summary>
internal sealed class InkPoint
{
    public InkPoint(int strokeId, Point point, double pressure, int timestamp, PointerStatus status)
    {
        StrokeId = strokeId;
        Point = point;
        Pressure = pressure;
        Timestamp = timestamp;
        Status = status;
    }

    /// <summary>
    /// 所属笔迹，同时书写的多笔各有自己的 Id
    /// </summary>
    public int StrokeId { get; }

    public Point Point { get; }

    public double Pressure { get; }

    /// <summary>
    /// 采样时间，单位毫秒
    /// </summary>
    public int Timestamp { get; }

    public PointerStatus Status { get; }
}

/// <summary>
/// 美化笔迹输出的轮廓点
/// </summary>
internal struct OutPoint
{
    /// <summary>
    /// OutPoint is a struct, so an element read out of a list is a copy, and setting a property on
    /// that copy leaves the list's element unchanged.
    /// </summary>
    public Point Point { get; set; }

    public int InkId { get; set; }

    public double Width { get; set; }
}
