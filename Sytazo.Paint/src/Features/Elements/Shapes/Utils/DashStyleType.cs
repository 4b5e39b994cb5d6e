namespace Sytazo.Paint.Features.Elements.Shapes.Utils;

/// <summary>
/// 虚实样式
/// </summary>
public enum DashStyleType
{
    /// <summary>
    /// 无
    /// </summary>
    None,

    /// <summary>
    /// 实线
    /// </summary>
    Solid,

    /// <summary>
    /// 点线
    /// </summary>
    Dot,

    /// <summary>
    /// 划线
    /// </summary>
    Dash,

    /// <summary>
    /// 大划线
    /// </summary>
    LargeDash,

    /// <summary>
    /// 点划线
    /// </summary>
    DashDot,

    /// <summary>
    /// 大点划线
    /// </summary>
    LargeDashDot,

    /// <summary>
    /// 大点点划线
    /// </summary>
    LargeDashDotDot,

    /// <summary>
    /// 系统虚线
    /// </summary>
    SystemDash,

    /// <summary>
    /// 系统点虚线
    /// </summary>
    SystemDot,

    /// <summary>
    /// 系统点划线
    /// </summary>
    SystemDashDot,

    /// <summary>
    /// 系统点点划线
    /// </summary>
    SystemDashDotDot,

    /// <summary>
    /// 默认线型（表格线）
    /// </summary>
    Normal,

    Stitche,

    DotDash,

    LongDash
}
