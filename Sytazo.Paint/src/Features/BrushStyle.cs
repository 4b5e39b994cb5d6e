namespace Sytazo.Paint.Features;

/// <summary>
/// 具体的笔触风格
/// 该对象为画笔风格的数据项
/// </summary>
public enum BrushStyle
{
    /// <summary>
    /// 先调整画笔样式，然后点击笔芯样式进行配置
    /// </summary>
    Accent = 0,
    /// <summary>
    /// 先配置笔芯样式,然后点击画笔样式选择
    /// </summary>
    RotateOrigin = 1,
}
