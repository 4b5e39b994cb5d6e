namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// 选择框的角点类型，数值为角点所在方向的角度
/// </summary>
public enum CornerType
{
    /// <summary>
    /// 左上
    /// </summary>
    LeftTop = 315,

    /// <summary>
    /// 右上
    /// </summary>
    RightTop = 45,

    /// <summary>
    /// 左下
    /// </summary>
    LeftBottom = 225,

    /// <summary>
    /// 右下
    /// </summary>
    RightBottom = 135,

    /// <summary>
    /// 上方中点
    /// </summary>
    CenterTop = 0,

    /// <summary>
    /// 左侧中点
    /// </summary>
    CenterLeft = 270,

    /// <summary>
    /// 右侧中点
    /// </summary>
    CenterRight = 90,

    /// <summary>
    /// 下方中点
    /// </summary>
    CenterBottom = 180,

    /// <summary>
    /// 无
    /// </summary>
    None = -1,
}
