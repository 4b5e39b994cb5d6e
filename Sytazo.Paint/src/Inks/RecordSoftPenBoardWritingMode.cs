/*
 * Soft-pen board mode that can also record per-point stroke details. The slide's
 * RecordWritingModeSettings decides through NeedCollectStrokeDetails whether a recording renderer
 * is installed. That renderer feeds every stylus batch to the shared WritingInkRecorder, and AsInk
 * pops the details recorded for the stroke's device and attaches them to the dried stroke. The
 * flag is read before base.OnSwitchOn, so GetDynamicRenderer already knows which renderer to build
 * when the canvas is first created.
 */
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using System.ComponentModel;

namespace Sytazo.Paint.Inks;

public class RecordSoftPenBoardWritingMode : SoftPenBoardWritingMode
{
    /// <summary>
    /// Shared by the mode and its recording renderer: the renderer writes into it and AsInk pops
    /// from it.
    /// </summary>
    private readonly WritingInkRecorder _writingInkRecorder = new();

    private WritingInkRecorder WritingInkRecorder => _writingInkRecorder;

    private bool _needCollectStrokeDetails;

    private RecordSoftPenDynamicRenderer _dynamicRenderer;

    private RecordWritingModeSettings _recordWritingModeSettings;

    /// <summary>
    /// Does nothing for an unchanged value. If a recording renderer exists, it only toggles it. If
    /// not, turning the flag on while a canvas exists stops the canvas's current renderer, installs
    /// a new recording one and reapplies the board settings. Turning it off with only a plain
    /// renderer installed changes nothing but the flag.
    /// </summary>
    private bool NeedCollectStrokeDetails
    {
        get => _needCollectStrokeDetails;
        set
        {
            if (value == _needCollectStrokeDetails)
            {
                return;
            }

            if (_dynamicRenderer is not null)
            {
                _dynamicRenderer.NeedCollectStrokeDetails = value;
            }
            else if (value && InkCanvas is not null)
            {
                _dynamicRenderer = new RecordSoftPenDynamicRenderer(InkCanvas, WritingInkRecorder)
                {
                    NeedCollectStrokeDetails = true
                };
                InkCanvas.DynamicRenderer?.Stop();
                InkCanvas.DynamicRenderer = _dynamicRenderer;
                UpdateInkBoardSettings();
            }

            // The field is updated before the value is written back to the settings. A
            // PropertyChanged raised by that write then hits the equality guard instead of
            // looping.
            _needCollectStrokeDetails = value;

            if (_recordWritingModeSettings is not null)
            {
                _recordWritingModeSettings.NeedCollectStrokeDetails = value;
            }
        }
    }

    private void RecordSoftPenWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NeedCollectStrokeDetails = _recordWritingModeSettings.NeedCollectStrokeDetails;
    }

    protected override void OnSwitchOn()
    {
        // The settings come from the current slide and are read on every switch-on.
        _recordWritingModeSettings = CurrentSlide.GetSettings<RecordWritingModeSettings>();
        NeedCollectStrokeDetails = _recordWritingModeSettings.NeedCollectStrokeDetails;

        _recordWritingModeSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;

        base.OnSwitchOn();
    }

    /// <summary>
    /// Once a recording renderer exists it is always reused, with its flag synced. Otherwise a
    /// recording renderer is built only when collection is on, and a plain soft-pen renderer is
    /// built when it is off.
    /// </summary>
    protected override DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        DynamicRenderer dynamicRenderer = _dynamicRenderer;
        if (dynamicRenderer is null)
        {
            if (NeedCollectStrokeDetails)
            {
                _dynamicRenderer = new RecordSoftPenDynamicRenderer(inkCanvas, WritingInkRecorder)
                {
                    NeedCollectStrokeDetails = true
                };
                dynamicRenderer = _dynamicRenderer;
            }
            else
            {
                dynamicRenderer = new SoftPenBoardDynamicRenderer(inkCanvas);
            }
        }
        else
        {
            _dynamicRenderer.NeedCollectStrokeDetails = NeedCollectStrokeDetails;
        }

        return dynamicRenderer;
    }

    protected override void OnSwitchOff()
    {
        _recordWritingModeSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
        base.OnSwitchOff();
    }

    /// <summary>
    /// Details are attached only while collection is on and the stroke is a StrokeBase. They are
    /// popped by stylus device id, so each device's recorded points go to its own stroke.
    /// </summary>
    protected override Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        var ink = base.AsInk(synchronizer);

        if (NeedCollectStrokeDetails)
        {
            var stroke = ink?.InnerStroke as StrokeBase;

            if (stroke is not null)
            {
                stroke.StrokePointDetailsList = WritingInkRecorder.PopStrokePointDetails(synchronizer.StylusDeviceId);
            }
        }

        return ink;
    }

    /// <summary>
    /// Passes each down, move and up batch to the recorder, when enabled, before the base renderer
    /// transforms and draws it.
    /// </summary>
    class RecordSoftPenDynamicRenderer : SoftPenBoardDynamicRenderer
    {
        public RecordSoftPenDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder) : base(inkCanvas)
        {
            _writingInkRecorder = writingInkRecorder;
        }

        private bool _needCollectStrokeDetails = false;

        public bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set => _needCollectStrokeDetails = value;
        }

        private readonly WritingInkRecorder _writingInkRecorder;

        private WritingInkRecorder WritingInkRecorder => _writingInkRecorder;

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnDown(stylusPointCollectionInfo);
        }

        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnMove(stylusPointCollectionInfo);
        }

        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnUp(stylusPointCollectionInfo);
        }

        private void CollectStrokePointDetails(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (NeedCollectStrokeDetails)
            {
                WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo);
            }
        }
    }
}
