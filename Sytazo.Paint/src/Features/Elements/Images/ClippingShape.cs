namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 图片裁剪后的形状
/// </summary>
public enum ClippingShape
{
    /// <summary>
    /// 无裁剪，即裁剪为矩形
    /// </summary>
    Rectangle,

    /// <summary>
    /// 裁剪为圆形
    /// </summary>
    Ellipse,

    /// <summary>
    /// 被裁剪的形状为多边形或者星形等等
    /// </summary>
    Others,
}
