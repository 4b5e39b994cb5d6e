/*
 * Settings objects for the high-precision writing, double-pen, eraser and palm-erase gesture
 * modes. Each class only holds values, and its properties fall back to defaults when left unset.
 * The one piece of logic, IsEraserGesture, checks the gesture's contact size: a caller-supplied
 * delegate decides if one is set, and otherwise the first stylus point's touch width and height
 * are compared with EraserGestureSettings.MinEraserSize.
 */
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Inks.HighPrecision;
using Sytazo.Paint.Inks.HighPrecision.Erasing;
using Sytazo.Paint.Inks.PointToGeometry;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 高精度书写的设置
/// </summary>
public class HighPrecisionWritingModeBoardSettings : BoardSettings
{
    /// <summary>
    /// Backing field for NeedCollectStrokeDetails, so the setter can go through SetValue.
    /// </summary>
    private bool _needCollectStrokeDetails;

    public bool NeedCollectStrokeDetails
    {
        get => _needCollectStrokeDetails;
        set => SetValue(ref _needCollectStrokeDetails, value);
    }

    /// <summary>
    /// 笔迹的渲染设置，为空时用高精度的默认渲染
    /// </summary>
    public InkStrokeRenderSettings? InkStrokeRenderSettings { get; set; }
}

/// <summary>
/// 粗细双笔的设置：细笔用 <see cref="InkBoardSettings"/>，粗笔用 <see cref="ThickPenSetting"/>
/// </summary>
public class HighPrecisionDoublePenBoardSettings : BoardSettings
{
    /// <summary>
    /// Default thick pen: thickness 12 with SmoothPen. The thin pen keeps whatever InkBoardSettings
    /// the board already has.
    /// </summary>
    public InkBoardSettings ThickPenSetting { get; set; } = new InkBoardSettings { InkThickness = 12, InkType = InkType.SmoothPen };

    /// <summary>
    /// 按输入的点判断是哪一种笔，默认按触摸框报告的接触面积判断
    /// </summary>
    public Func<StylusPoint, HighPrecisionDoublePenInputType> GetDoublePenInputTypeByStylusPointFunc { get; set; }
        = HighPrecisionInputHelper.GetDoublePenInputTypeByStylusPointForFlagFrogTouchFrame;
}

/// <summary>
/// 高精度橡皮擦的设置
/// </summary>
public class HighPrecisionEraserBoardSettings : BoardSettings
{
    /// <summary>
    /// 自定义的橡皮擦处理器，设置后优先于 <see cref="HighPrecisionEraserInkHandlerType"/>
    /// </summary>
    public Func<ModeInputEventArgs, IHighPrecisionEraserHandler>? HighPrecisionEraserInkHandlerCreator { get; set; }

    /// <summary>
    /// Left unset, this is the enum's zero value.
    /// </summary>
    public HighPrecisionEraserInkHandlerType HighPrecisionEraserInkHandlerType { get; set; }
}

/// <summary>
/// 高精度的手掌擦手势设置
/// </summary>
public class HighPrecisionEraserGestureSettings : BoardFilterSettings
{
    /// <summary>
    /// 当前模式下能否擦除，为空时总是可以
    /// </summary>
    public Predicate<Mode>? OnCanErase { get; set; }

    /// <summary>
    /// 按输入判断是否是擦除手势，为空时按接触面积不小于最小橡皮大小判断
    /// </summary>
    public Func<ModeInputEventArgs, bool>? OnIsEraserGesture { get; set; }

    /// <summary>
    /// 创建手势擦除使用的模式，为空时用 <see cref="HighPrecisionEraserMode"/>
    /// </summary>
    public Func<Mode>? EraserModeCreator { get; set; }

    /// <summary>
    /// A custom OnIsEraserGesture always takes priority over the size check below.
    /// </summary>
    internal bool IsEraserGesture(ModeInputEventArgs e)
    {
        if (OnIsEraserGesture != null)
        {
            return OnIsEraserGesture(e);
        }

        // Only the first stylus point of the input is measured; any later points do not affect the
        // result.
        StylusPoint point = e.GetStylusPoints().FirstOrDefault();
        Size minSize = EraserGestureSettings.MinEraserSize;
        // Both sides must meet the minimum. For example, with a 40×40 minimum, a 50×30 contact
        // fails because its height is too small.
        return TouchAreaHelper.GetStylusPointWidthOrHeight(point, true) >= minSize.Width
               && TouchAreaHelper.GetStylusPointWidthOrHeight(point, false) >= minSize.Height;
    }
}
