/*
 * Saved form of an image pen stroke: the stroke points, an image source and a scale. It derives
 * from ElementSaveInfo directly, so it carries none of InkSaveInfo's color, thickness or type
 * fields.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Paint.Inks.Storage;

/// <summary>
/// 图案笔
/// </summary>
[SaveInfoContract("ImageInk", Description = "图案笔")]
public class ImageInkSaveInfo : ElementSaveInfo
{
    private StylusPointArray points;
    private Uri source;
    /// <summary>
    /// Not marked required, unlike Points and Source; a new instance starts at 0.
    /// </summary>
    private double scale;

    /// <summary>
    /// 笔迹集合。
    /// </summary>
    [SaveInfoMember("Points", IsRequired = true)]
    public StylusPointArray Points
    {
        get => points;
        set => points = value;
    }

    /// <summary>
    /// 笔迹图片资源路径
    /// </summary>
    [SaveInfoMember("Source", IsRequired = true, Description = "笔迹图片资源路径")]
    public Uri Source
    {
        get => source;
        set => source = value;
    }

    /// <summary>
    /// 笔迹图片的缩放笔
    /// </summary>
    [SaveInfoMember("Scale", Description = "笔迹图片的缩放笔")]
    public double Scale
    {
        get => scale;
        set => scale = value;
    }
}
