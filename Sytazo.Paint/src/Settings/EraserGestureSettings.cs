/*
 * Holds the settings that decide when a touch counts as a palm eraser gesture and how large the
 * eraser becomes. Most decisions are replaceable delegates: a caller-set callback wins, and a
 * built-in default runs otherwise. The defaults use the touch-area source, the MinEraserSize
 * threshold, the primary monitor's pixel width and the static GlobalEraserSizeRatio. The maximum
 * eraser size falls back from a per-instance value to a static default.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Dpi;
using Sytazo.Windows.Input;
using Sytazo.Windows.Monitor;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 表示擦手势设置的类
/// </summary>
public class EraserGestureSettings: BoardFilterSettings, IUpdateBoardSettings
{
    /// <summary>
    /// Backing store for the static DefaultMaxEraserSize, which is shared by every instance and
    /// read when an instance has no MaxEraserSize of its own.
    /// </summary>
    private static   Size?                                                   _defaultMaxEraserSize;
    /// <summary>
    /// 表示从触摸输入开始后在此持续时间内关闭当前编辑擦模式的秒数（设置空值表示立即关闭）
    /// </summary>
    public TimeSpan?                                                         CloseDurationFromInputStarting { get; set; } = TimeSpan.FromMilliseconds(700);
    /// <summary>
    /// 表示处理触摸输入时决定是否可以使用擦除功能的回调函数
    /// </summary>
    public Predicate<Mode>?                                                  OnCanErase                     { get; set; }
    /// <summary>
    /// 表示根据手掌的触摸区域大小决定是否应当开启软件橡皮擦手势的回调函数
    /// </summary>
    public Func<Size, EraserGestureTouchInfoSource, bool>?                   OnIsEraserGesture              { get; set; }

    /// <summary>
    /// 由 <see cref="OnIsEraserGesture"/> 的处理器调用以判定是否是软件橡皮擦手势
    /// </summary>
    /// <returns>软件橡皮擦手势判定是否成功</returns>
    internal bool IsEraserGesture(Size size, EraserGestureTouchInfoSource areaInfoSource)
    {
        // A callback that is set decides the result alone. The size-based default is used only
        // when OnIsEraserGesture is null.
        return OnIsEraserGesture?.Invoke(size, areaInfoSource) ?? DefaultIsEraserGesture(size, areaInfoSource);
    }


    /// <summary>
    /// 表示根据输入参数判定是否要开启软橡皮擦手势的委托方法
    /// </summary>
    public Func<DeviceInputEventArgs, Slide, bool>? OnIsEraserGestureByInputArgs { get; set; }
    /// <summary>
    /// 表示在橡皮擦模式下，是否自动化检测触摸区域大小来调整橡皮擦大小（默认为 true）
    /// </summary>
    public bool AdjustEraserSizeByTouchArea
    {
        get => _adjustEraserSizeByTouchArea;
        set => _adjustEraserSizeByTouchArea = value;
    }

    /// <summary>
    /// 表示触摸区域大小改变至调整为橡皮大小的时间过渡时长，单位为毫秒（默认为 100），仅
    /// 在 <see cref="AdjustEraserSizeByTouchArea"/> 为 true 时有效
    /// </summary>
    public double? EraserSizeAdjustingDurationInMilliseconds
    {
        get => _eraserSizeAdjustingDurationInMilliseconds;
        set => _eraserSizeAdjustingDurationInMilliseconds = value;
    }
    
    public bool CanUseMelnoZa { get; set; } = false;

    public EraserGestureTouchInfoSource EraserGestureTouchInfoSource
    {
        get
        {
            // If CV touch is disallowed, TouchSdkFirst is reported as WpfTouchPointFirst. The
            // stored value is kept, so setting CanUseMelnoZa to true later restores TouchSdkFirst.
            if (eraserGestureTouchInfoSource == EraserGestureTouchInfoSource.TouchSdkFirst &&
                !CanUseMelnoZa)
            {
                return EraserGestureTouchInfoSource.WpfTouchPointFirst;
            }
            return eraserGestureTouchInfoSource;
        }
        set => eraserGestureTouchInfoSource = value;
    }

    private EraserGestureTouchInfoSource eraserGestureTouchInfoSource = EraserGestureTouchInfoSource.TouchSdkFirst;

    /// <summary>
    /// 表示软件橡皮擦手势比例转换算法委托，输入手掌大概的触摸区域，输出要改变橡皮擦大小的比例
    /// </summary>
    /// <remarks>当橡皮擦手势开始滑动时，使用一开始手掌的触摸区域来决定缩放比例</remarks>
    public Func<Size, EraserGestureTouchInfoSource, double>? TouchAreaToEraserSizeConversionAlgorithm { get; set; }

    /// <summary> 指定橡皮擦尺寸计算方法 </summary>
    /// <remarks> 托管默认值：<see cref="EraserGestureHelper.GetEraserSize"/> </remarks>
    public Func<DeviceInputEventArgs, Mode, Size?>? GetEraserSizeAlgorithm
    {
        // Assigning null restores the helper-based default, so this getter returns a usable
        // delegate even though its type is nullable.
        get => _getEraserSizeAlgorithm ?? DefaultGetEraserSizeAlgorithm;
        set => _getEraserSizeAlgorithm = value;
    }

    internal static Size? DefaultGetEraserSizeAlgorithm(DeviceInputEventArgs args, Mode mode)
    {
        return EraserGestureHelper.GetEraserSize(args, mode.CurrentSlide);
    }


    public Func<EraserMode>? OnCreateEraserMode
    {
        get => _onCreateEraserMode;
        set => _onCreateEraserMode = value;
    }
    
    public EraserGestureSettings()
    {
        // The default is assigned here as well as used as the fallback in GetEraserSizeRatio, so
        // clearing the property to null still gives the same ratio.
        TouchAreaToEraserSizeConversionAlgorithm = DefaultTouchAreaToEraserSizeConversionAlgorithm;
    }

    internal double GetEraserSizeRatio(Size size, EraserGestureTouchInfoSource areaInfoSource)
    {
        // Assigning null to the conversion delegate falls back to the built-in algorithm instead
        // of failing.
        return TouchAreaToEraserSizeConversionAlgorithm?.Invoke(size, areaInfoSource)
               ?? DefaultTouchAreaToEraserSizeConversionAlgorithm(size, areaInfoSource);
    }

    /// <summary>
    /// 表示橡皮擦最小的手势区域大小
    /// </summary>
    public static Size MinEraserSize { get; set; } = EraserSettings.DefaultEraserSize;

    private bool DefaultIsEraserGesture(Size touchArea, EraserGestureTouchInfoSource areaInfoSource)
    {
        if (areaInfoSource == EraserGestureTouchInfoSource.TouchSdkFirst)
        {
            // Areas reported by the touch SDK use fixed thresholds and ignore MinEraserSize. For
            // example, 350x250 qualifies, but 350x200 does not because the height must be strictly
            // above 200.
            return touchArea.Width > 300 && touchArea.Height > 200;
        }
        // For other sources, each side must be strictly larger than MinEraserSize and strictly
        // smaller than 3000. At the default minimum of 48x72, a 50x80 area qualifies.
        if (
            touchArea.Width > MinEraserSize.Width &&
            touchArea.Height > MinEraserSize.Height &&
            touchArea.Width < 3000 &&
            touchArea.Height < 3000
        )
        {
            return true;
        }

        return false;
    }

    private double DefaultTouchAreaToEraserSizeConversionAlgorithm(
        Size touchArea,
        EraserGestureTouchInfoSource areaInfoSource
    )
    {
        // A static global ratio overrides everything else, including the per-source rules below.
        if (GlobalEraserSizeRatio != null)
        {
            return GlobalEraserSizeRatio.Value;
        }

        if (areaInfoSource == EraserGestureTouchInfoSource.WpfTouchPointFirst)
        {
            // The height ratio is further divided by 1.78. With a 48x72 minimum and a 96x144 area,
            // the width ratio is 2 and the height ratio is about 1.12, so the maximum, 2, is used.
            var ratio = Math.Max(touchArea.Width / MinEraserSize.Width,
                touchArea.Height / MinEraserSize.Height / 1.78);

            var bounds = PrimaryDevice.PixelBounds;
            if (bounds.Width < 2000)
            {
                // Monitors narrower than 2000 pixels enlarge the ratio. On a 1920-wide screen, the
                // 2 above becomes 2.4.
                ratio *= 1.2;
            }

            // The ratio is floored at 1.5, so a small palm never gives an eraser below one and a
            // half times the base size.
            ratio = ratio > 1.5 ? ratio : 1.5;
            return ratio;
        }

        // The area's diagonal picks a step. For example, 400x300 has a length of 500, which falls
        // in the 300–720 band and gives 2.2.
        var length = new Vector(touchArea.Width, touchArea.Height).Length;
        double scale;
        // 根据经验值制订的以下返回比例
        if (length < 300)
        {
            scale = 1.5;
        }
        else if (length < 720)
        {
            scale = 2.2;
        }
        else if (length < 1000)
        {
            scale = 2.85;
        }
        else
        {
            scale = 3.5;
        }

        //  4K 屏幕橡皮有点大，修正之
        var primaryBounds = PrimaryDevice.PixelBounds;
        // Above 3000 pixels of width the step shrinks by 20%, so the 2.2 above becomes 1.76 on a
        // 3840-wide monitor.
        if (primaryBounds.Width > 3000)
        {
            scale *= 0.8;
        }

        return scale;
    }

    /// <summary>
    /// 表示全局指定的橡皮擦大小比例，可以手动来设置它
    /// </summary>
    /// <remarks>优先级比“比例转换委托方法”要高一些</remarks>
    public static double? GlobalEraserSizeRatio
    {
        get;
        set;
    }
    
    /// <summary>
    /// 表示默认的最高橡皮擦大小
    /// </summary>
    public static Size? DefaultMaxEraserSize
    {
        get
        {
            return _defaultMaxEraserSize;
        }
        set
        {
            _defaultMaxEraserSize = value;
        }
    }
    /// <summary>
    /// 表示当前页面上可使用的最高橡皮擦大小
    /// </summary>
    public Size? MaxEraserSize
    {
        // An explicit per-instance value wins, and only a null value falls through to the static
        // default, which may itself be null.
        get => _maxEraserSize ?? DefaultMaxEraserSize;
        set
        {
            // Setting an equal value returns without raising a change notification.
            if (value == _maxEraserSize)
                return;
            _maxEraserSize = value;
            OnPropertyChanged(nameof(MaxEraserSize));
        }
    }

    /// <summary>
    /// Unlike PointEraserBoardSettings, this implementation copies nothing from the incoming
    /// settings.
    /// </summary>
    public void UpdateBoardSettings(BoardSettings boardSettings)
    {
    }

    private Size?           _maxEraserSize;
    private Func<DeviceInputEventArgs, Mode, Size?>? _getEraserSizeAlgorithm;
    private Func<EraserMode>? _onCreateEraserMode;

    /// <summary>
    /// Auto-adjusting the eraser to the touch area is on by default, with a 100 ms transition.
    /// </summary>
    private bool                                                             _adjustEraserSizeByTouchArea = true;
    private double?                                                          _eraserSizeAdjustingDurationInMilliseconds = 100;
}
