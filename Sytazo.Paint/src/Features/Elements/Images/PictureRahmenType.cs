namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 图片相框类型
/// </summary>
public enum PictureRahmenType
{
    /// <summary>
    /// 空相框
    /// </summary>
    Empty = -1,

    /// <summary>
    /// 无
    /// </summary>
    None = 0,

    /// <summary>
    /// 矩形
    /// </summary>
    RectFrame = 1,

    /// <summary>
    /// 圆角矩形
    /// </summary>
    RoundRectFrame = 2,

    /// <summary>
    /// 椭圆
    /// </summary>
    EllipseFrame = 3,

    /// <summary>
    /// 菱形
    /// </summary>
    CurveRhombusFrame = 4,

    /// <summary>
    /// 层叠矩形
    /// </summary>
    RectOverlapFrame = 5,

    /// <summary>
    /// 图章
    /// </summary>
    StampPhotoFrame = 6,

    /// <summary>
    /// 花纹
    /// </summary>
    FlowerPhotoFrame = 7,

    /// <summary>
    /// 箭头
    /// </summary>
    ArrowPhotoFrame = 8,

    /// <summary>
    /// 十字架
    /// </summary>
    CrossPhotoFrame = 9,

    /// <summary>
    /// 圆边矩形阴影
    /// </summary>
    FrameInnerShadowAround = 10,

    /// <summary>
    /// 阴影融合
    /// </summary>
    FrameShadowBottom = 11,

    /// <summary>
    /// 实线
    /// </summary>
    NormalFrame = 100,

    /// <summary>
    /// 点划线
    /// </summary>
    DotDashFrame = 101,

    /// <summary>
    /// 长划线
    /// </summary>
    LongDashFrame = 102,
}
