namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 线端点高度
/// </summary>
public enum LineEndWidth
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
    Large,
}
