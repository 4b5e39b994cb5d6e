/*
 * Turns slides with a two-finger swipe in selector mode. Once the fingers travel far enough from
 * their first points, a leftward swipe goes to the next slide and a rightward one to the previous
 * slide. A latch allows only one turn per manipulation.
 */
using System;
using Sytazo.Paint.Selectors;

namespace Sytazo.Paint.Gestures
{
    public class PageSlipGesture : Gesture
    {
        private const int PointCount = 2;
        private const double MinMoveDistance = 50;

        /// <summary>
        /// Latch set on the first turn attempt and cleared in OnGestureFinished; while it is set,
        /// recognition and deltas do nothing.
        /// </summary>
        private bool _isGestureHit;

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
            if (_isGestureHit)
            {
                return false;
            }
            return e.DeviceEventArgCollection.Count == PointCount;
        }

        public override void OnGestureStarted(MultitouchEventArgs e)
        {

        }

        public override void OnGestureDelta(MultitouchEventArgs e)
        {
            if (_isGestureHit)
            {
                return;
            }

            // Nothing happens below 50 units of travel. Past that, the latch is set even if the
            // swipe is neither leftward nor rightward.
            var isGestureTriggered = e.IsMoveDistanceFromFirstPoint(MinMoveDistance);
            if (isGestureTriggered)
            {
                _isGestureHit = true;

                var isTowardLeft = e.IsTowardLeft();
                if (isTowardLeft)
                {
                    InnerBoard.GoToNextSlide();
                    return;
                }

                var isTowardRight = e.IsTowardRight();
                if (isTowardRight)
                {
                    InnerBoard.GoToPreviousSlide();
                }
            }
        }

        public override void OnGestureFinished(MultitouchEventArgs e)
        {
            _isGestureHit = false;
        }
    }
}
