/*
 * Ink record for the hard pen. It adds a stylus tip transform and a smoothing flag to the shared
 * ink fields and presets Type.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Matrix = Sytazo.Storage.Standard.Matrix;

namespace Sytazo.Paint.Inks.Storage;

/// <summary>
/// 画笔录制
/// </summary>
[SaveInfoContract("Ink")]
public class HardPenInkSaveInfo : InkSaveInfo
{
    private Matrix stylusTipTransform;
    private bool fitToCurve;

    /// <summary>
    /// 画笔录制
    /// </summary>
    public HardPenInkSaveInfo()
    {
        // Every new instance starts with this type string; the public Type setter can still
        // overwrite it.
        Type = "HardPenStroke";
    }

    /// <summary>
    /// 集合空间的转换矩阵。
    /// </summary>
    [SaveInfoMember("StylusTipTransform")]
    public Matrix StylusTipTransform
    {
        get => stylusTipTransform;
        set => stylusTipTransform = value;
    }

    /// <summary>
    /// 是否开启平滑功能。
    /// </summary>
    [SaveInfoMember("FitToCurve")]
    public bool FitToCurve
    {
        get => fitToCurve;
        set => fitToCurve = value;
    }
}
