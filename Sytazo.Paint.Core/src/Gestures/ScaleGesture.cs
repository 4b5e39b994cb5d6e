/*
 * Zooms the board view when three or four fingers drag vertically in selector mode. Accumulated
 * vertical movement is turned into a change of the board's pantograph ratio.
 */
using System;
using System.Windows;
using Sytazo.Paint.Selectors;

namespace Sytazo.Paint.Gestures
{
    public class ScaleGesture : Gesture
    {
        /// <summary>
        /// Vertical translation summed across deltas until a scale step applies it.
        /// </summary>
        private double _heightMove;

        private const int MinPointCount = 3;
        private const int MaxPointCount = 4;
        private const double DistinguishAngle = 30;

        public sealed override int Frequency
        {
            get;
            set;
        }

        public sealed override string Name
        {
            get;
            set;
        }

        public override Type[] AllowedModes
        {
            get
            {
                return new Type[] { typeof(SelectorMode) };
            }
        }

        public override bool OnGestureRecognizing(MultitouchEventArgs e)
        {
            return e.DeviceEventArgCollection.Count >= MinPointCount && e.DeviceEventArgCollection.Count <= MaxPointCount;
        }

        public override void OnGestureStarted(MultitouchEventArgs e)
        {

        }

        public override void OnGestureDelta(MultitouchEventArgs e)
        {
            _heightMove += e.Translation.Y;

            const double sensitiveness = 6;
            // A step applies only after the touches move more than 6 units from their previous
            // points; smaller moves keep accumulating.
            if (e.IsMoveDistanceFromPrePoint(sensitiveness))
            {
                if (Math.Abs(_heightMove) < 0.001)
                {
                    _heightMove = 0;
                    return;
                }
                // The drag distance counts twice against the slide height. With height 600, 30
                // units down gives (600-60)/600 = 0.9, and 30 units up gives 1.1.
                double scale = (InnerBoard.CurrentSlide.ActualHeight - 2 * _heightMove) / InnerBoard.CurrentSlide.ActualHeight;

                // The ratio is clamped to its range, and RoamSlide below receives the
                // scale that was actually applied to the ratio.
                double oldRatio = InnerBoard.State.PantographRatio;
                InnerBoard.State.PantographRatio = InnerBoard.State.PantographRatioRange.EnsureRatioIsInRange(oldRatio * scale);
                scale = InnerBoard.State.PantographRatio / oldRatio;
                // The zoom is centred on the point at half the board's width and height, with no
                // extra translation.
                InnerBoard.RoamSlide(scale, InnerBoard.CurrentSlide.TranslatePoint(new Point(InnerBoard.ActualWidth / 2, InnerBoard.ActualHeight / 2), InnerBoard.CurrentSlide), default(Vector));
                _heightMove = 0;
            }
        }

        public override void OnGestureFinished(MultitouchEventArgs e)
        {

        }
    }
}
