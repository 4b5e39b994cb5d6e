/*
 * Saved form under the RoadInk contract, holding only the points and a stroke type, both marked
 * required. It derives from ElementSaveInfo rather than InkSaveInfo, so no color or thickness is
 * kept.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage;

/// <summary>
/// 图案笔
/// </summary>
[SaveInfoContract("RoadInk", Description = "图案笔")]
public class RoadInkSaveInfo : ElementSaveInfo
{
    private StylusPointArray points;
    private InkType strokeType;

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
    /// 笔迹类型
    /// </summary>
    [SaveInfoMember("StrokeType", IsRequired = true, Description = "笔迹类型")]
    public InkType StrokeType
    {
        get => strokeType;
        set => strokeType = value;
    }
}
