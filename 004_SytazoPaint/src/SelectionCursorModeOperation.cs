/*
 * Keeps the slide canvas's cursor in step with what lies under the pointer: a draggable cursor
 * over unlocked elements, a dragging cursor when a press starts on one, and the default cursor
 * elsewhere. Cursors are cached from the slide settings on switch-on, and hit tolerance is read
 * lazily on first use, so CurrentSlide must be set before OnSwitchOn. Touch input clears or hides
 * the cursor instead of showing the drag cursors.
 */
using System;
using System.Windows;
using Sytazo.Windows.Input;
using System.Windows.Input;
using Sytazo.Paint.Actions;

namespace Sytazo.Paint
{
    public sealed class SelectionCursorModeOperation : IModePrepareOperation, IModeInputPrepareOperation,
        IModeHoverOperation
    {
        private Cursor _dragableCursor;

        private Cursor _draggingCursor;

        private Lazy<DeviceInputDoubleDifferentialValue> _hitTolerance;

        public Slide CurrentSlide { get; set; }

        public void OnSwitchOn()
        {
            _dragableCursor = CurrentSlide.Settings().DragableCursor;
            _draggingCursor = CurrentSlide.Settings().DraggingCursor;
            // The lambda reads CurrentSlide and its settings only when the first hit test needs
            // the tolerance.
            _hitTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => CurrentSlide.Settings().HitTestTolerance);
        }

        public void OnSwitchOff()
        {
            // Requires both the slide and its canvas, because the cleanup below needs them; the
            // message reports whichever of them is null.
            if (CurrentSlide?.Canvas == null)
            {
                throw new InvalidOperationException(
                    string.Format("关闭 SelectionCursorModeOperation 时发现意外的环境，CurrentSlide={0}，CurrentSlide.Canvas={1}。",
                        CurrentSlide?.ToString() ?? "null", CurrentSlide?.Canvas?.ToString() ?? "null"));
            }

            CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            // Dropping the Lazy makes the next switch-on create a new one, which reads the
            // settings again.
            _hitTolerance = null;
        }

        public void OnInputStarting(ModeInputEventArgs e)
        {
            // Right and middle presses leave the cursor unchanged.
            if (e.Button == DeviceButton.Right || (e.Button == DeviceButton.Middle))
            {
                return;
            }

            if (e.Type == DeviceType.Touch)
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            }
            else if (CurrentSlide.Canvas.Cursor == _dragableCursor)
            {
                // The draggable cursor is showing only if OnHover or OnInputCompleted found an
                // unlocked element there, so a press on it switches to the dragging cursor; the
                // comparison is by reference against the cached instance.
                CurrentSlide.Canvas.Cursor = _draggingCursor;
            }
            else
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            }
        }

        public void OnInputCompleted(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch)
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            }
            else
            {
                // After release, the element under the pointer is found by hit testing at
                // e.Position, widened by the tolerance for the input device.
                var hitElement = ElementHitTester.HitElement(CurrentSlide, e.Position,
                    GetAllowance(e.Type), ElementHitTestLevel.Normal, false);

                if (hitElement != null && !hitElement.GetIsLocked())
                {
                    CurrentSlide.Canvas.Cursor = _dragableCursor;
                }
                else
                {
                    CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
                }
            }
        }

        public void OnHover(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch)
            {
                // Hovering with touch hides the cursor with Cursors.None instead of clearing it.
                CurrentSlide.Canvas.Cursor = Cursors.None;
            }
            else
            {
                var element = e.Element;
                if (element == null || element.GetIsLocked())
                {
                    CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
                }
                else
                {
                    CurrentSlide.Canvas.Cursor = _dragableCursor;
                }
            }
        }
        
        /// <summary>
        /// Picks the tolerance for the device type; any type other than mouse, touch or stylus gets
        /// 0.
        /// </summary>
        private double GetAllowance(DeviceType type)
        {
            var properties = _hitTolerance.Value;
            switch (type)
            {
                case DeviceType.Mouse:
                    return properties.Mouse;
                case DeviceType.Touch:
                    return properties.Touch;
                case DeviceType.Stylus:
                    return properties.Stylus;
                default:
                    return 0;
            }
        }
    }
}
