/*
 * Extends the soft-pen board mode so that, while the slide's RecordWritingModeSettings asks for
 * it, point details of each stroke are recorded per stylus device and attached to the resulting
 * ink. A renderer subclass collects the details into a shared WritingInkRecorder on down, move and
 * up. AsInk pops them by device id when the stroke is dried. The flag is kept in step both ways
 * with the settings object, which is read before the base switch-on so the first canvas gets the
 * recording renderer.
 */
using System.ComponentModel;
using System.Windows.Ink;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 记录全部笔迹的模式
/// </summary>
public class RecordSoftPenInputFromBoardWritingMode : SoftPenInputFromBoardWritingMode
{
    /// <summary>
    /// Shared by this mode and its recording renderer: the renderer writes details per device id
    /// and AsInk removes them.
    /// </summary>
    private readonly WritingInkRecorder _writingInkRecorder = new();
    private WritingInkRecorder WritingInkRecorder => _writingInkRecorder;
    private bool _needCollectStrokeDetails;
    private RecordSoftPenInputFromBoardDynamicRenderer _recordSoftPenInputFromBoardDynamicRenderer;
    private Sytazo.Paint.Settings.RecordWritingModeSettings _recordWritingModeSettings;
        
    private bool NeedCollectStrokeDetails
    {
        get => _needCollectStrokeDetails;
        // The early return stops a loop when writing the value back to the settings raises
        // PropertyChanged again. Once a recording renderer exists, turning the flag off only
        // pauses collection and keeps that renderer installed.
        set
        {
            if (value == _needCollectStrokeDetails)
                return;

            if (_recordSoftPenInputFromBoardDynamicRenderer != null)
            {
                _recordSoftPenInputFromBoardDynamicRenderer.NeedCollectStrokeDetails = value;
            }
            else if(value)
            {
                if(InkCanvas != null)
                {
                    _recordSoftPenInputFromBoardDynamicRenderer = new(InkCanvas, WritingInkRecorder)
                    {
                        NeedCollectStrokeDetails = true
                    };
                    // The old renderer is stopped before being replaced, so two renderers do not
                    // draw the same input.
                    InkCanvas.DynamicRenderer?.Stop();
                    InkCanvas.DynamicRenderer = _recordSoftPenInputFromBoardDynamicRenderer;
                }
            }

            _needCollectStrokeDetails = value;
            if (_recordWritingModeSettings is { } recordSoftPenWritingModeSettings)
            {
                recordSoftPenWritingModeSettings.NeedCollectStrokeDetails = value;
            }
        }
    }

    private void RecordSoftPenWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NeedCollectStrokeDetails = _recordWritingModeSettings.NeedCollectStrokeDetails;
    }

    protected override void OnSwitchOn()
    {
        _recordWritingModeSettings = CurrentSlide.GetSettings<Sytazo.Paint.Settings.RecordWritingModeSettings>();
        // Set before base.OnSwitchOn, so a newly created canvas receives the recording renderer
        // through GetDynamicRenderer.
        NeedCollectStrokeDetails= _recordWritingModeSettings.NeedCollectStrokeDetails;
        _recordWritingModeSettings.PropertyChanged += RecordSoftPenWritingModeSettings_PropertyChanged;
        
        base.OnSwitchOn();
    }

    protected override void OnSwitchOff()
    {
        _recordWritingModeSettings.PropertyChanged -= RecordSoftPenWritingModeSettings_PropertyChanged;
        
        base.OnSwitchOff();
    }
    
    /// <summary>
    /// Details are taken only when the flag is on and a StrokeBase was built. For null or empty
    /// strokes they are left in the recorder until the next down on that device clears them.
    /// </summary>
    protected override Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        var ink = base.AsInk(synchronizer);
        if (NeedCollectStrokeDetails)
        {
            if (ink?.InnerStroke is StrokeBase strokeBase)
            {
                strokeBase.StrokePointDetailsList = WritingInkRecorder.PopStrokePointDetails(synchronizer.StylusDeviceId);
            }
        }

        return ink;
    }

    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        // Reuses the recording renderer once one exists, syncing its flag; otherwise a recording
        // renderer is built only when collection is wanted.
        HardPenInputFromBoardDynamicRenderer result = _recordSoftPenInputFromBoardDynamicRenderer;
        if (result == null)
        {
            if (NeedCollectStrokeDetails)
            {
                _recordSoftPenInputFromBoardDynamicRenderer = new RecordSoftPenInputFromBoardDynamicRenderer(inkCanvas, WritingInkRecorder)
                {
                    NeedCollectStrokeDetails = true
                };
                result = _recordSoftPenInputFromBoardDynamicRenderer;
            }
            else
            {
                result = new SoftPenInputFromBoardDynamicRenderer(inkCanvas);
            }
        }
        else
        {
            _recordSoftPenInputFromBoardDynamicRenderer.NeedCollectStrokeDetails = NeedCollectStrokeDetails;
        }

        return result;
    }

    private class RecordSoftPenInputFromBoardDynamicRenderer : SoftPenInputFromBoardDynamicRenderer
    {
        private bool _needCollectStrokeDetails;
        private readonly WritingInkRecorder _writingInkRecorder;

        public RecordSoftPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder) : base(inkCanvas)
        {
            _writingInkRecorder = writingInkRecorder;
        }

        public bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set => _needCollectStrokeDetails = value;
        }

        private WritingInkRecorder WritingInkRecorder => _writingInkRecorder;

        protected override void OnDown(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Clears details left by an earlier stroke on the same device, so each stroke starts
            // with an empty record.
            WritingInkRecorder.RemoveCollectStrokePointDetail(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId);
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnDown(stylusPointCollectionInfo);
        }

        protected override void OnMove(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnMove(stylusPointCollectionInfo);
        }

        protected override void OnUp(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectStrokePointDetails(stylusPointCollectionInfo);
            base.OnUp(stylusPointCollectionInfo);
        }

        /// <summary>
        /// When the down is not confirmed for this target, details already collected for that
        /// device id are dropped.
        /// </summary>
        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            if (!targetVerified)
            {
                if (callbackData is int stylusDeviceId)
                {
                    WritingInkRecorder.RemoveCollectStrokePointDetail(stylusDeviceId);
                }
            }
            base.OnStylusDownProcessed(callbackData, targetVerified);
        }

        /// <summary>
        /// Records the current points of the stroke only while collection is on, so pausing leaves
        /// gaps rather than stopping the stroke.
        /// </summary>
        private void CollectStrokePointDetails(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (NeedCollectStrokeDetails)
            {
                WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId, stylusPointCollectionInfo.StylusPlugInCollection);
            }
        }
    }
}
