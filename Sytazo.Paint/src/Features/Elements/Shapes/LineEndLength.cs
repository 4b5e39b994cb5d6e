namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 线端点尺寸
/// </summary>
public enum LineEndLength
{
    /// <summary>
    /// 小
    /// </summary>
    Small,

    /// <summary>
    /// 中
    /// </summary>
    Medium,

    /// <summary>
    /// 大
    /// </summary>
    Large
}
