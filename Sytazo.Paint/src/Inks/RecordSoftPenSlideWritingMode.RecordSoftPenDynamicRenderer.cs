/*
 * Extends the soft-pen renderer so that, while a flag is on, each down, move and up batch of
 * stylus points goes to a shared WritingInkRecorder under the stylus device id before the base
 * renderer draws it. The owning writing mode creates it with that recorder and toggles the flag,
 * and later pops the recorded points by device id when the stroke is committed.
 */
namespace Sytazo.Paint.Inks;

public partial class RecordSoftPenSlideWritingMode
{
    private class RecordSoftPenDynamicRenderer : SoftPenSlideDynamicRenderer
    {
        private bool _needCollectStrokeDetails;
        private readonly WritingInkRecorder _writingInkRecorder;

        public RecordSoftPenDynamicRenderer(InkCanvas inkCanvas, WritingInkRecorder writingInkRecorder) : base(inkCanvas)
        {
            _writingInkRecorder = writingInkRecorder;
        }

        public bool NeedCollectStrokeDetails
        {
            get => _needCollectStrokeDetails;
            set => _needCollectStrokeDetails = value;
        }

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
            // With the flag off the batch is still drawn but not recorded, so toggling mid-stroke
            // leaves only part of that stroke's points in the recorder.
            if (NeedCollectStrokeDetails)
            {
                WritingInkRecorder.CollectStrokePointDetails(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId, stylusPointCollectionInfo.StylusPlugInCollection);
            }
        }
    }
}
