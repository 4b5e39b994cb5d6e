using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint;

/// <summary>
/// 占位符
/// </summary>
public class Placeholder
{
    /// <summary>
    /// 占位符类型
    /// </summary>
    public PlaceholderType Type { get; init; }

    /// <summary>
    /// 占位提示符
    /// </summary>
    public string Tips { get; set; }

    /// <summary>
    /// 水平方向文本对齐方式
    /// </summary>
    public HorizontalAlignment TextHorizontalAlign { get; set; }

    /// <summary>
    /// 垂直方向文本对齐
    /// </summary>
    public VerticalAlignment TextVerticalAlign { get; set; }

    /// <summary>
    /// 文本大小
    /// </summary>
    public double TextFontSize { get; set; }

    /// <summary>
    /// 在Slide上的位置
    /// </summary>
    public Point Location { get; set; }

    /// <summary>
    /// 大小
    /// </summary>
    public Size Size { get; set; }
}
