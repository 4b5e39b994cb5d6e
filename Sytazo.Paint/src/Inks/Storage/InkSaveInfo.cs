/*
 * Abstract base for pen records that share a color, a thickness, a type string and the stroke
 * points. HardPenInkSaveInfo and BeautifiedInkSaveInfo extend it.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage;

/// <summary>
/// 笔设置基类
/// </summary>
public abstract class InkSaveInfo : ElementSaveInfo
{
    private string type;
    private Color foreground;
    private double thickness;
    /// <summary>
    /// Unlike the image and road records, Points here is not marked IsRequired.
    /// </summary>
    private StylusPointArray points;

    /// <summary>
    /// 笔迹类型
    /// </summary>
    [SaveInfoMember("InkType")]
    public string Type
    {
        get => type;
        set => type = value;
    }

    /// <summary>
    /// 笔迹颜色
    /// </summary>
    [SaveInfoMember("ForegroundColor")]
    public Color Foreground
    {
        get => foreground;
        set => foreground = value;
    }

    /// <summary>
    /// 笔迹粗细
    /// </summary>
    [SaveInfoMember("Thickness")]
    public double Thickness
    {
        get => thickness;
        set => thickness = value;
    }

    /// <summary>
    /// 笔迹集合。
    /// </summary>
    [SaveInfoMember("Points")]
    public StylusPointArray Points
    {
        get => points;
        set => points = value;
    }
    
    /// <summary>
    /// Internal route to the same Type property that the public setter writes; it applies no check
    /// of its own.
    /// </summary>
    internal void SetType(string type) => Type = type;
}
