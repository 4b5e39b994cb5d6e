using System.Windows;

namespace Sytazo.Paint.Features.Controls;

/// <summary>
///     可移动控件，可以被 Translate 方法移动的控件
/// </summary>
public interface IScrollTranslatorControl : ISupportManipulationControl
{
    /// <summary>
    ///     可见区域，用于计算 Scroller 设置的区域大小
    /// </summary>
    public Rect VisibleBounds { get; }

    /// <summary>
    ///     进行平移
    /// </summary>
    void Translate(Vector offset);
}
