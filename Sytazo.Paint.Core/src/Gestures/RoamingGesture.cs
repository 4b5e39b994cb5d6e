/*
 * Pans all elements of the current slide together when three or more fingers drag in selector
 * mode. Start clears the selection and captures every element. Each delta moves them by the
 * manipulation's translation, and finish ends the operation.
 */
using System;
using Sytazo.Paint.Histories;
using Sytazo.Paint.Selectors;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using System.Linq;

namespace Sytazo.Paint.Gestures
{
    public class RoamingGesture : Gesture
    {
        private static readonly IElement[] EmptyElements = new IElement[0];

        /// <summary>
        /// Elements captured at start; the shared empty array stands for nothing to move and no
        /// operation to end.
        /// </summary>
        private IElement[] _transformingElements = EmptyElements;

        private const int MinPointCount = 3;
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

        private System.Windows.Vector _translation;

        public override bool OnGestureRecognizing(MultitouchEventArgs e)
        {
            // Three or four fingers also satisfy ScaleGesture. The controller triggers only the
            // first recognizer in its active order, so Frequency decides which one runs.
            return e.DeviceEventArgCollection.Count >= MinPointCount;
        }

        public override void OnGestureStarted(MultitouchEventArgs e)
        {
            InnerBoard.CurrentSlide.Unselect();

            _transformingElements = InnerBoard.CurrentSlide.Elements.ToArray();
            if (_transformingElements.Any())
            {
                _transformingElements.StartOperation();
            }
        }

        public override void OnGestureDelta(MultitouchEventArgs e)
        {
            if (!_transformingElements.Any())
            {
                return;
            }
            // The delta carries translation only, converted to slide coordinates with the board
            // state; scale and centre are not set.
            _transformingElements.Transform(new TransformDelta
            {
                Translation = e.Translation.ToSlideVector(InnerBoard.State),
            });
        }

        public override void OnGestureFinished(MultitouchEventArgs e)
        {
            if (!_transformingElements.Any())
            {
                return;
            }
            _transformingElements.EndOperation();
            _transformingElements = EmptyElements;
        }
    }
}
