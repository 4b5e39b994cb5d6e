/*
 * Soft-pen writing mode that can record each stroke's raw points and attach them to the committed
 * stroke. On switch-on it reads the slide's RecordWritingModeSettings, applies its flag and
 * subscribes to changes; switch-off unsubscribes. The flag either toggles an existing recording
 * renderer or, when first turned on with a canvas present, installs one, and GetDynamicRenderer
 * chooses a recording or a plain renderer the same way. AsInk makes a HardPenStroke from the
 * finished stroke and, if a recording renderer exists, pops the device's recorded points onto it.
 */
using System;
using System.ComponentModel;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 记录手写笔的笔锋。
/// </summary>
public partial class RecordSoftPenSlideWritingMode : SoftPenSlideWritingMode
{
    private RecordSoftPenDynamicRenderer? _softPenDynamicRenderer;
    private RecordWritingModeSettings? _recordPenSettings;
    private readonly WritingInkRecorder _writingInkRecorder = new();
    private bool _needCollectStrokeDetails = true;

    /// <summary>
    /// 获取或设置是否采集笔画的轨迹点。
    /// </summary>
    [Obsolete("请使用 RecordSoftPenWritingModeSettings 设置")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool NeedCollectStrokeDetails
    {
        // Prefers the live renderer's flag, falling back to the cached field.
        get => _softPenDynamicRenderer?.NeedCollectStrokeDetails ?? _needCollectStrokeDetails;
        set
        {
            if (value == _needCollectStrokeDetails) return;
            if (_softPenDynamicRenderer is not null)
            {
                _softPenDynamicRenderer.NeedCollectStrokeDetails = value;
            }
            else
            {
                // Turning the flag off with no renderer only updates the cached value. Turning it
                // on before a canvas exists leaves renderer creation to GetDynamicRenderer.
                if (value && InkCanvas is not null)
                {
                    _softPenDynamicRenderer = new RecordSoftPenDynamicRenderer(InkCanvas, WritingInkRecorder)
                    {
                        NeedCollectStrokeDetails = true
                    };
                    InkCanvas.DynamicRenderer = _softPenDynamicRenderer;
                    UpdateInkBoardSettings();
                }
            }

            _needCollectStrokeDetails = value;
            if (_recordPenSettings is not null)
            {
                // If this raises the settings' PropertyChanged, the handler re-enters this setter;
                // the field was already updated above, so the early return ends the loop.
                _recordPenSettings.NeedCollectStrokeDetails = value;
            }
        }
    }

    private WritingInkRecorder WritingInkRecorder => _writingInkRecorder;

    /// <inheritdoc />
    protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        SoftPenSlideDynamicRenderer? res = _softPenDynamicRenderer;
        if (_softPenDynamicRenderer is null)
        {
            if (NeedCollectStrokeDetails)
            {
                _softPenDynamicRenderer = new RecordSoftPenDynamicRenderer(inkCanvas, WritingInkRecorder!)
                {
                    NeedCollectStrokeDetails = true
                };
                res = _softPenDynamicRenderer;
            }
            else
            {
                res = new SoftPenSlideDynamicRenderer(inkCanvas);
            }
        }
        else
        {
            // An existing recording renderer is always reused, even with the flag off, after its
            // flag is synced to the cached value.
            _softPenDynamicRenderer.NeedCollectStrokeDetails = _needCollectStrokeDetails;
        }

        return res;
    }

    /// <inheritdoc />
    protected override void OnSwitchOn()
    {
        _recordPenSettings = CurrentSlide.GetSettings<RecordWritingModeSettings>();
        NeedCollectStrokeDetails = _recordPenSettings.NeedCollectStrokeDetails;
        _recordPenSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;
        base.OnSwitchOn();
    }

    /// <inheritdoc />
    protected override void OnSwitchOff()
    {
        _recordPenSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
        base.OnSwitchOff();
    }

    /// <inheritdoc />
    protected override void AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        HardPenStroke hardPenStroke = new(synchronizer.StylusPointCollection, synchronizer.DrawingAttributes.Color, synchronizer.DrawingAttributes.Width);
        if (_softPenDynamicRenderer is not null)
        {
            // Popping clears the device's entry so its next stroke starts empty; the result is
            // null when nothing was recorded.
            hardPenStroke.StrokePointDetailsList = WritingInkRecorder!.PopStrokePointDetails(synchronizer.StylusDeviceId);
        }

        Ink ink = new(hardPenStroke);
        CurrentSlide.Add(ink);
    }

    private void RecordSoftPenWritingModeSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        NeedCollectStrokeDetails = _recordPenSettings!.NeedCollectStrokeDetails;
    }
}
