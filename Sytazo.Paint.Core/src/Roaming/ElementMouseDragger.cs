/*
 * Turns left-button mouse drags on a slide into DragStarted, DragDelta and DragCompleted events
 * that carry the hit elements and their offsets. Enabling it hooks mouse handlers on the slide. A
 * press that hits transformable elements starts a drag, lets DragStarted handlers replace the
 * element list, and captures the mouse on the first element. Each move reports the step since the
 * last point plus the running total, and a release or a loss of capture completes the drag and
 * resets the shared drag state. Mouse events that carry a stylus device are ignored throughout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Algorithm;
using Slide = Sytazo.Paint.Slide;

namespace Sytazo.Paint.Roaming
{
    public class ElementMouseDragger
    {
        public ElementMouseDragger(Slide slide)
        {
            this.Slide = slide;
        }

        public Slide Slide { get; private set; }

        private bool _isEnabled = false;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Setting the current value again returns early, so nothing is re-subscribed or
                // removed.
                if (_isEnabled == value)
                {
                    return;
                }

                if (value)
                {
                    // Removing first guarantees that each handler is subscribed exactly once.
                    this.Slide.MouseLeftButtonDown -= this.EventSource_MouseLeftButtonDown;
                    this.Slide.MouseMove -= this.EventSource_MouseMove;
                    this.Slide.MouseLeftButtonUp -= this.EventSource_MouseLeftButtonUp;
                    this.Slide.LostMouseCapture -= this.EventSource_LostMouseCapture;

                    this.Slide.MouseLeftButtonDown += this.EventSource_MouseLeftButtonDown;
                    this.Slide.MouseMove += this.EventSource_MouseMove;
                    this.Slide.MouseLeftButtonUp += this.EventSource_MouseLeftButtonUp;
                    this.Slide.LostMouseCapture += this.EventSource_LostMouseCapture;
                }
                else
                {
                    this.Slide.MouseLeftButtonDown -= this.EventSource_MouseLeftButtonDown;
                    this.Slide.MouseMove -= this.EventSource_MouseMove;
                    this.Slide.MouseLeftButtonUp -= this.EventSource_MouseLeftButtonUp;
                    this.Slide.LostMouseCapture -= this.EventSource_LostMouseCapture;
                }

                _isEnabled = value;
            }
        }

        /// <summary>
        /// True from a press that hit elements until CompleteDragging; the move, up and
        /// capture-loss handlers do nothing while it is false.
        /// </summary>
        private bool _isDragging = false;
        private SlidePoint _lastPoint;
        /// <summary>
        /// Sum of every move offset in the current drag; it is reset to zero only in
        /// CompleteDragging.
        /// </summary>
        private SlideVector _accumulatedOffset;
        /// <summary>
        /// Starts as, and is reset to, a shared empty array, so the field is never null between
        /// drags.
        /// </summary>
        private IElement[] _transformingElements = EmptyElements;
        private static readonly IElement[] EmptyElements = new IElement[] { };

        #region Event Handlers

        private void EventSource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice and are skipped, so
            // only plain mouse input drives a drag.
            if (e.StylusDevice != null)
            {
                return;
            }

            var position = (SlidePoint)e.GetPosition(this.Slide);
            var elementsToManipulate = this.Slide.HitTestForTransforming(position);
            // With no hit the event stays unhandled and no drag starts.
            if (!elementsToManipulate.Any())
            {
                return;
            }
            _isDragging = true;
            _lastPoint = position;
            _transformingElements = elementsToManipulate;

            var args = new ElementDragEventArgs(
                _transformingElements,
                new SlideVector(),
                new SlideVector(),
                (SlidePoint)e.GetPosition(this.Slide));
            // DragStarted handlers may replace args.Elements, and the drag continues with whatever
            // array they leave, even an empty one.
            OnDragStarted(args);
            _transformingElements = args.Elements;
            e.Handled = true;

            // Capture goes to the first element only, and only if it is an IInputElement, so later
            // moves and the release are routed through it even when the pointer leaves it.
            var firstElement = _transformingElements.FirstOrDefault() as IInputElement;
            if (firstElement != null)
            {
                firstElement.CaptureMouse();
            }
        }

        private void EventSource_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            if (!_isDragging)
            {
                return;
            }

            var position = (SlidePoint)e.GetPosition(this.Slide);
            // The offset is measured from the previous point, not the press: a press at (10,10)
            // followed by moves to (13,14) and (15,14) gives steps (3,4) and (2,0) and an
            // accumulated (5,4).
            var offset = position - _lastPoint;
            _lastPoint = position;
            _accumulatedOffset += offset;

            OnDragDelta(new ElementDragEventArgs(
                _transformingElements,
                offset,
                _accumulatedOffset,
                (SlidePoint)e.GetPosition(this.Slide)));

            e.Handled = true;
        }

        private void EventSource_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            if (!_isDragging)
            {
                return;
            }

            // Capture is released before completion; if that raises LostMouseCapture on the slide,
            // CompleteDragging's own _isDragging check makes the second call a no-op.
            var firstEelement = _transformingElements.FirstOrDefault() as IInputElement;
            if (firstEelement != null)
            {
                firstEelement.ReleaseMouseCapture();
            }
            CompleteDragging(e);
            e.Handled = true;
        }

        private void EventSource_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            if (!_isDragging)
            {
                return;
            }
            CompleteDragging(e);

            e.Handled = true;
        }

        /// <summary>
        /// Raises DragCompleted with a zero step and the total offset, then clears all drag state
        /// so the next press starts from zero.
        /// </summary>
        private void CompleteDragging(MouseEventArgs e)
        {
            if (!_isDragging)
            {
                return;
            }
            OnDragCompleted(new ElementDragEventArgs(
                _transformingElements,
                new SlideVector(),
                _accumulatedOffset,
                (SlidePoint)e.GetPosition(this.Slide)));

            // reset
            _isDragging = false;
            _lastPoint = default(SlidePoint);
            _transformingElements = EmptyElements;
            _accumulatedOffset = new SlideVector();
        }

        #endregion
        #region Events

        public event EventHandler<ElementDragEventArgs> DragStarted;
        public event EventHandler<ElementDragEventArgs> DragDelta;
        public event EventHandler<ElementDragEventArgs> DragCompleted;

        private void OnDragStarted(ElementDragEventArgs e)
        {
            var handler = this.DragStarted;
            if (handler != null)
            {
                // Handlers receive the current element array as sender rather than this dragger.
                handler(_transformingElements, e);
            }
        }

        private void OnDragDelta(ElementDragEventArgs e)
        {
            var handler = this.DragDelta;
            if (handler != null)
            {
                handler(_transformingElements, e);
            }
        }

        private void OnDragCompleted(ElementDragEventArgs e)
        {
            var handler = this.DragCompleted;
            if (handler != null)
            {
                handler(_transformingElements, e);
            }
        }
        #endregion
    }
}
