/*
 * Manages the canvas cursor for the selection tool from hover and press events. OnSwitchOn caches
 * the draggable and dragging cursors from CursorBoardSettings and defers the hit-test tolerance
 * lookup. OnHover shows the draggable cursor over an unlocked element. OnInputStarting swaps it
 * for the dragging cursor only if hover had set it. OnInputCompleted hit-tests the release point
 * to choose between the draggable cursor and none. Touch input never gets either cursor, and
 * OnSwitchOff removes whatever cursor the tool left on the canvas.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 选择工具使用的光标覆盖操作
    /// </summary>
    public sealed class SelectionCursorModeOperation : IModePrepareOperation, IModeOperation,
        IModeInputPrepareOperation, IModeHoverOperation
    {
        /// <summary>
        /// OnInputStarting compares the canvas cursor with this exact instance by reference, so the
        /// same object must be assigned in OnHover and OnInputCompleted.
        /// </summary>
        private Cursor _dragableCursor;
        private Cursor _draggingCursor;
        /// <summary>
        /// Created again on each OnSwitchOn and set to null by OnSwitchOff, so GetAllowance only
        /// works between those two calls.
        /// </summary>
        private Lazy<Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue> hitTestTolerance;
        private Slide _currentSlide;

        /// <inheritdoc />
        public Slide CurrentSlide { get => _currentSlide; set => _currentSlide = value; }

        /// <inheritdoc />
        public void OnSwitchOn()
        {
            BoardSettingsProvider settings = CurrentSlide.Settings();
            _dragableCursor = settings.GetSettings<CursorBoardSettings>().DragableCursor;
            _draggingCursor = settings.GetSettings<CursorBoardSettings>().DraggingCursor;
            // The threshold settings are not read here; the lambda runs on the first Value access
            // in GetAllowance, and its result is then reused until the next switch-on.
            hitTestTolerance =
                new Lazy<Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue>(() =>
                    settings.GetSettings<ThresholdBoardSettings>().HitTestTolerance);
        }

        /// <inheritdoc />
        public void OnSwitchOff()
        {
            if (CurrentSlide?.Canvas is null)
            {
                // Both values are formatted into the message, with the text "null" for whichever
                // is missing.
                throw new InvalidOperationException(string.Format(
                    "关闭 SelectionCursorModeOperation 时发现意外的环境，CurrentSlide={0}，CurrentSlide.Canvas={1}。",
                    CurrentSlide ?? (object) "null",
                    CurrentSlide?.Canvas ?? (object) "null"));
            }

            // ClearValue removes the locally set cursor, so the canvas returns to its default or
            // inherited cursor instead of keeping one of the tool's.
            CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            hitTestTolerance = default;
        }

        /// <inheritdoc />
        public void OnInputStarting(ModeInputEventArgs e)
        {
            // Button2 and Button3 presses leave the cursor as it is.
            if (e.Button == DeviceButton.Button2 || e.Button == DeviceButton.Button3)
            {
                return;
            }

            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            }
            else
            {
                // The dragging cursor appears only when the press starts while hover had marked an
                // element as draggable; any other cursor is removed.
                if (ReferenceEquals(CurrentSlide.Canvas.Cursor, _dragableCursor))
                {
                    CurrentSlide.Canvas.Cursor = _draggingCursor;
                }
                else
                {
                    CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
                }
            }
        }

        /// <inheritdoc />
        public void OnInputCompleted(ModeInputEventArgs e)
        {
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
                return;
            }

            // The release position is hit-tested again because the pointer may now be over a
            // different element than at the press; the allowance widens the hit area for the
            // device used.
            Element element = ElementHitTester.HitElement(
                CurrentSlide, e.Position, GetAllowance(e.Type), ElementHitTestLevel.Normal, false);
            if (element is not null && !element.GetIsLocked())
            {
                CurrentSlide.Canvas.Cursor = _dragableCursor;
            }
            else
            {
                CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
            }
        }

        /// <inheritdoc />
        public void OnHover(ModeInputEventArgs e)
        {
            if (e.Type == Sytazo.Windows.Input.DeviceType.Touch)
            {
                // During touch hover the cursor is hidden, not just cleared.
                CurrentSlide.Canvas.Cursor = Cursors.None;
            }
            else
            {
                Element element = e.Element;
                if (element is null || element.GetIsLocked())
                {
                    CurrentSlide.Canvas.ClearValue(FrameworkElement.CursorProperty);
                }
                else
                {
                    CurrentSlide.Canvas.Cursor = _dragableCursor;
                }
            }
        }

        private double GetAllowance(Sytazo.Windows.Input.DeviceType type)
        {
            Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue hitTestTolerance = this.hitTestTolerance.Value;
            // Device types other than mouse, touch and stylus get a zero allowance.
            return type switch
            {
                Sytazo.Windows.Input.DeviceType.Mouse => hitTestTolerance.Mouse,
                Sytazo.Windows.Input.DeviceType.Touch => hitTestTolerance.Touch,
                Sytazo.Windows.Input.DeviceType.Stylus => hitTestTolerance.Stylus,
                _ => 0d
            };
        }
    }
}
