using System;

namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 图片样式
/// </summary>
[Obsolete("业务上请使用 PictruePresetStyleType ，为存储兼容，需要保留。")]
public enum PictureStyleType
{
    /// <summary>
    ///  无
    /// </summary>
    None,

    /// <summary>
    ///  图片外部阴影
    /// </summary>
    ShadowAround,

    /// <summary>
    /// 倒影
    /// </summary>
    Reflection,

    /// <summary>
    ///  层叠阴影右下
    /// </summary>
    FrameShadowAround,

    /// <summary>
    /// 层叠阴影下方
    /// </summary>
    FrameShadowBottom,

    /// <summary>
    ///  内部阴影
    /// </summary>
    FrameInnerShadowAround,
}
