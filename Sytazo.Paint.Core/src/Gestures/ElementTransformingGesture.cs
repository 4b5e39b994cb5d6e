/*
 * Moves, pinch-scales and tap-selects slide elements in selector mode. Recognition hit-tests the
 * touch points: one touch must land on a transformable element, and two touches must land on the
 * same elements. The matched elements are kept in a shared field that the start, delta, finish and
 * tap handlers act on. A single touch also records its point, so a later tap can select the whole
 * group under it and release any held elements.
 */
using System;
using System.Linq;
using Sytazo.Paint.Histories;
using Sytazo.Paint.Selectors;
using Sytazo.Windows;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Gestures
{
    public class ElementTransformingGesture : Gesture, ITapGesture
    {
        /// <summary>
        /// The shared empty array keeps _transformingElements non-null, so the handlers only need
        /// Any() checks.
        /// </summary>
        private static readonly IElement[] EmptyElements = new IElement[0];

        private IElement[] _transformingElements = EmptyElements;

        private const int MovingGesturePointCount = 1;
        private const int TransformingGesturePointCount = 2;

        public override Type[] AllowedModes
        {
            get
            {
                return new Type[] { typeof(SelectorMode) };
            }
        }

        public override int Frequency
        {
            get;
            set;
        }

        public override string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the preview pass and cleared only when a single touch lands on nothing
        /// transformable, which makes OnGestureRecognizing refuse the one-finger move.
        /// </summary>
        private bool _isPreviewMovingGestureEnabled;
        /// <summary>
        /// Slide point of the last single-touch recognition; OnTap or OnGestureFinished consumes
        /// and clears it.
        /// </summary>
        private SlidePoint? _tappingPoint;

        public override void OnPreviewGestureRecognizing(MultitouchEventArgs e)
        {
            _isPreviewMovingGestureEnabled = true;
            if (e.DeviceEventArgCollection.Count == MovingGesturePointCount)
            {
                SlidePoint point = e.DeviceEventArgCollection[0].Position.ToSlidePoint(InnerBoard.State);
                var elements = InnerBoard.CurrentSlide.HitTestForTransforming(point);
                if (!elements.Any())
                {
                    _isPreviewMovingGestureEnabled = false;
                }
            }
        }

        public override bool OnGestureRecognizing(MultitouchEventArgs e)
        {
            if (e.DeviceEventArgCollection.Count == MovingGesturePointCount)
            {
                SlidePoint point = e.DeviceEventArgCollection[0].Position.ToSlidePoint(InnerBoard.State);
                // The point is stored before the enabled check, so OnTap still has a point when
                // the move is refused.
                _tappingPoint = point;

                if (!_isPreviewMovingGestureEnabled)
                {
                    return false;
                }

                var elements = InnerBoard.CurrentSlide.HitTestForTransforming(point);
                if (elements.Any())
                {
                    _transformingElements = elements;
                    return true;
                }
            }
            else if (e.DeviceEventArgCollection.Count == TransformingGesturePointCount)
            {
                SlidePoint point1 = e.DeviceEventArgCollection[0].Position.ToSlidePoint(InnerBoard.State);
                var elements1 = InnerBoard.CurrentSlide.HitTestForTransforming(point1);

                SlidePoint point2 = e.DeviceEventArgCollection[1].Position.ToSlidePoint(InnerBoard.State);
                var elements2 = InnerBoard.CurrentSlide.HitTestForTransforming(point2);

                // Both fingers must hit the same elements in the same order. A finger on empty
                // space or on a different element rejects the pinch.
                if (elements1.Any() && elements1.SequenceEqual(elements2))
                {
                    _transformingElements = elements1;
                    return true;
                }
            }

            // A failed recognition drops any elements left over from an earlier call.
            _transformingElements = EmptyElements;
            return false;
        }

        public override void OnGestureStarted(MultitouchEventArgs e)
        {
            InnerBoard.CurrentSlide.Unselect();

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
            // The scale is the same on both axes and applies around the touch centre. The
            // translation and the centre are converted to slide coordinates with the board state.
            _transformingElements.Transform(new TransformDelta
            {
                Translation = e.Translation.ToSlideVector(InnerBoard.State),
                Scale = new System.Windows.Vector(e.Scale, e.Scale),
                Center = e.Center.ToSlidePoint(InnerBoard.State),
            });
        }

        public override void OnGestureFinished(MultitouchEventArgs e)
        {
            if (!_transformingElements.Any())
            {
                return;
            }
            // EndOperation closes what StartOperation opened, and the fields are then reset for
            // the next manipulation.
            _transformingElements.EndOperation();
            _transformingElements = EmptyElements;
            _tappingPoint = null;
        }

        public void OnTap(MultitouchEventArgs e)
        {
            if (!_tappingPoint.HasValue)
            {
                return;
            }
            SlidePoint value = _tappingPoint.Value;
            IElement element = InnerBoard.CurrentSlide.HitTest(value);
            if (element != null)
            {
                // Tapping any member selects every element in its group.
                IElement[] elementsInTheSameGroup = ElementProperty.GetElementsInTheSameGroup(element).ToArray();
                InnerBoard.CurrentSlide.Select(elementsInTheSameGroup);
            }
            _tappingPoint = null;

            if (!_transformingElements.Any())
            {
                return;
            }
            // Elements still held from recognition get CancelOperation rather than EndOperation,
            // and are then released.
            _transformingElements.CancelOperation();
            _transformingElements = EmptyElements;
        }
    }
}
