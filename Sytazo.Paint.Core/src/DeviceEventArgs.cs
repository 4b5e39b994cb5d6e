/*
 * Carries one pointer event's position, device id and source input args, plus two point histories
 * that a consumer can extend between events. Trace keeps only the start point and the latest one,
 * for overall drag distance and direction. TraceForCurrentPoints is a sliding window of recent
 * points, used to test whether movement has passed a threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    public abstract class DeviceEventArgs : EventArgs
    {
        public abstract bool IsTouch { get; }
        /// <summary>
        /// Window size for TraceForCurrentPoints; adding a 101st point drops the oldest one.
        /// </summary>
        private const int TraceForCurrentPointsCount = 100;

        protected DeviceEventArgs(SlidePoint position, InputEventArgs args, int deviceId)
        {
            
            Position = position;
            DeviceId = deviceId;
            OrignalArgs = args;
            // Both lists start with the position twice, so distances are zero until a point is
            // recorded.
            Trace = new List<SlidePoint> { position, position };
            TraceForCurrentPoints = new List<SlidePoint> { position, position };
        }


        public void RecordTrackPoint(SlidePoint position)
        {
            Position = position;
            if (Trace.Count >= 2)
            {
                // Replaces the previous latest point and keeps index 0: [a,a] then b gives [a,b],
                // then c gives [a,c].
                Trace.RemoveAt(1);
            }
            Trace.Add(position);
        }

        public void RecordTrackPointForPreAndCur(SlidePoint position)
        {
            Position = position;
            TraceForCurrentPoints.Add(position);
            if (TraceForCurrentPoints.Count > TraceForCurrentPointsCount)
            {
                TraceForCurrentPoints.RemoveAt(0);
            }
        }

        public void ClearRecordTrack()
        {
            Trace.Clear();
            TraceForCurrentPoints.Clear();
        }

        public double GetTracePointsDistance()
        {
            return (Trace.LastOrDefault() - Trace.FirstOrDefault()).Length;
        }

        public bool IsTraceForCurrentPointsDistance(double distance, bool removeTrace)
        {
            bool result = false;
            if ((TraceForCurrentPoints.LastOrDefault() - TraceForCurrentPoints.FirstOrDefault()).Length > distance)
            {
                result = true;
                if (removeTrace)
                {
                    // Keeps only the newest point, so the next check measures from here.
                    TraceForCurrentPoints.RemoveRange(0, TraceForCurrentPoints.Count - 1);
                }
            }
            return result;
        }

        public SlideVector GetTraceSlideVector()
        {
            return Trace.LastOrDefault() - Trace.FirstOrDefault();
        }
        public InputEventArgs OrignalArgs { get; private set; }
        public SlidePoint Position { get; internal set; }
        /// <summary>
        /// Touch always counts as pressed; for the mouse, the live left-button state is read when
        /// this is queried, not the state at event time.
        /// </summary>
        public bool IsPressing => IsTouch || (Mouse.LeftButton == MouseButtonState.Pressed);

        public int DeviceId { get; private set; }

        public List<SlidePoint> Trace { get; private set; }
        public List<SlidePoint> TraceForCurrentPoints { get; private set; }
    }

}
