/*
 * Per-stroke state created from the stroke's first RawStylusInput. It holds timestamps, the stylus
 * device id, the renderer that draws the stroke, the points collected so far, and a free Data slot
 * that writing modes use for their own state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Input;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    public class WritingContext
    {
        internal WritingContext(RawStylusInput rawStylusInput, WritingDynamicRenderer writingDynamicRenderer)
        {
            // Both timestamps start from the first input's stylus timestamp, while
            // WritingStartTime is taken from the wall clock.
            FirstTimestamp = rawStylusInput.Timestamp;
            LatestTimestamp = rawStylusInput.Timestamp;
            WritingDynamicRenderer = writingDynamicRenderer;
            DeviceId = rawStylusInput.StylusDeviceId;
            CollectedStylusPoints = new List<StylusPoint>();

            WritingStartTime = DateTime.Now;
        }

        public DateTime WritingStartTime { get; }

        public int FirstTimestamp { get; internal set; }

        public int LatestTimestamp { get; internal set; }

        public RawStylusInput LatestStylusInput { get; internal set; }

        [CanBeNull]
        public StylusDevice StylusDevice { get; internal set; }

        internal WritingDynamicRenderer WritingDynamicRenderer { get; }

        /// <summary>
        /// Null when there is no renderer.
        /// </summary>
        public DrawingAttributes DrawingAttributes => WritingDynamicRenderer?.DrawingAttributes;

        internal int DeviceId { get; }

        public List<StylusPoint> CollectedStylusPoints { get; }

        internal bool IsDynamicUpTriggered { get; set; }

        /// <summary>
        /// Untyped slot; SoftPenWritingMode stores its FixedQueue of segments here and checks the
        /// type before using it.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Only sets IsCanceled, and because its setter is private the flag cannot be cleared once
        /// raised.
        /// </summary>
        [Obsolete("此API极不稳定，请避免使用（张三除外）。此方法仅在WritingStarting时有效。")]
        public void Cancel()
        {
            IsCanceled = true;
        }

        internal bool IsCanceled { get; private set; }

        internal bool IsProcessedByUI { get; set; }
    }
}
