namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 图片预设样式类型
/// </summary>
public enum PicturePresetStyleType
{
    /// <summary>
    /// 带形状裁剪
    /// </summary>
    CroppingWithShape = 0,

    /// <summary>
    /// 无样式
    /// </summary>
    Empty = 1,
    
    /// <summary>
    /// 无样式
    /// </summary>
    None = 2,

    /// <summary>
    /// 外部阴影
    /// </summary>
    ShadowAround = 3,

    /// <summary>
    /// 倒影
    /// </summary>
    Reflection = 4,

    /// <summary>
    /// 圆边矩形阴影
    /// </summary>
    FrameShadowAround = 5,

    /// <summary>
    /// 阴影融合
    /// </summary>
    FrameShadowBottom = 6,

    /// <summary>
    /// 内部阴影
    /// </summary>
    FrameInnerShadowAround = 7,

    /// <summary>
    /// 曲菱形相框
    /// </summary>
    CurveRhombusFrame = 8,

    /// <summary>
    /// 圆角矩形相框
    /// </summary>
    RoundRectFrame = 9,

    /// <summary>
    /// 椭圆形相框
    /// </summary>
    EllipseFrame = 10
}
