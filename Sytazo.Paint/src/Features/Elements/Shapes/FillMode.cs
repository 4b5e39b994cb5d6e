namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 形状填充模式
/// </summary>
public enum FillMode
{
    /// <summary>
    /// 标准模式
    /// </summary>
    Norm,

    /// <summary>
    /// 无填充
    /// </summary>
    None,

    /// <summary>
    /// 暗调
    /// </summary>
    Darken,

    /// <summary>
    /// 深色变体
    /// </summary>
    DarkenLess,

    /// <summary>
    /// 淡色
    /// </summary>
    Lighten,

    /// <summary>
    /// 淡色变体
    /// </summary>
    LightenLess
}
