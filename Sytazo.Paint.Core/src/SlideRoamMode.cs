/*
 * Pans and zooms every element on the current slide together. While switched on, it enables WPF
 * manipulation on the board's event source and applies touch translation, scaling and inertia to
 * all elements; the previous manipulation setting is saved and restored on switch-off. Non-touch
 * device drags translate a snapshot of the elements taken at the press, inside an operation that
 * is ended only after a real move. The mouse wheel scales around the slide centre in fixed 4%
 * steps, within what State.PantographRatioRange allows.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Histories;
using Sytazo.Paint.Tools.Settings;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint
{
    public class SlideRoamMode : Mode2
    {
        /// <summary>
        /// Running product of the wheel steps applied so far; it starts at 1 and is the value the
        /// range check sees.
        /// </summary>
        double _elementsScaleRatio = 1d;
        private static readonly IElement[] EmptyElements = new IElement[] { };
        private IElement[] _roamingElements = EmptyElements;
        private bool _oldIsManipulationEnabled;

        protected override void OnSwitchOn()
        {
            // Saved so OnSwitchOff can put the event source back as it was.
            _oldIsManipulationEnabled = this.AttachedBoard.EventSource.IsManipulationEnabled;
            this.AttachedBoard.EventSource.IsManipulationEnabled = true;

            // Unsubscribing first keeps a repeated switch-on from attaching the handlers twice.
            this.AttachedBoard.EventSource.ManipulationStarting -= this.Slide_ManipulationStarting;
            this.AttachedBoard.EventSource.ManipulationInertiaStarting -= this.Slide_ManipulationInertiaStarting;
            this.AttachedBoard.EventSource.ManipulationDelta -= this.Slide_ManipulationDelta;
            this.AttachedBoard.EventSource.MouseWheel -= this.Slide_MouseWheel;

            this.AttachedBoard.EventSource.ManipulationStarting += this.Slide_ManipulationStarting;
            this.AttachedBoard.EventSource.ManipulationInertiaStarting += this.Slide_ManipulationInertiaStarting;
            this.AttachedBoard.EventSource.ManipulationDelta += this.Slide_ManipulationDelta;
            this.AttachedBoard.EventSource.MouseWheel += this.Slide_MouseWheel;
        }

        protected override void OnSwitchOff()
        {
            this.AttachedBoard.EventSource.IsManipulationEnabled = _oldIsManipulationEnabled;

            this.AttachedBoard.EventSource.ManipulationStarting -= this.Slide_ManipulationStarting;
            this.AttachedBoard.EventSource.ManipulationInertiaStarting -= this.Slide_ManipulationInertiaStarting;
            this.AttachedBoard.EventSource.ManipulationDelta -= this.Slide_ManipulationDelta;
            this.AttachedBoard.EventSource.MouseWheel -= this.Slide_MouseWheel;
        }

        private void Slide_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Mode = ManipulationModes.All;
            // Manipulation coordinates, including the ManipulationOrigin used as the scale centre,
            // are reported relative to the board.
            e.ManipulationContainer = this.CurrentSlide.ParentBoard;
        }

        private void Slide_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // The release velocity is kept and slowed by a fixed deceleration, so a flick keeps
            // panning for a while after the touch ends.
            e.TranslationBehavior = new InertiaTranslationBehavior()
            {
                InitialVelocity = e.InitialVelocities.LinearVelocity,
                DesiredDeceleration = 0.0096,
            };
        }

        private void Slide_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Translation is divided by State.PantographRatio before being applied, while scale is
            // applied as given around the manipulation origin.
            this.CurrentSlide.Elements.Transform(new TransformDelta()
            {
                Translation = e.DeltaManipulation.Translation / State.PantographRatio,
                Scale = e.DeltaManipulation.Scale,
                Center = e.ManipulationOrigin,
            });
        }

        protected override SlidePoint AlignDevicePointOverride(
            SlidePoint originPosition, ElementAlignments alignments)
        {
            // No snapping: device positions are used exactly as reported.
            return originPosition;
        }

        private SlidePoint _downPosition;
        private SlidePoint _movePosition;
        private int _deviceId;

        protected override void OnDeviceDown(DeviceEventArgs e)
        {
            _downPosition = e.Position;
            _movePosition = _downPosition;
            // Reuses the collection if it is already an array and copies it otherwise, so later
            // moves act on the elements present at press time.
            _roamingElements = this.CurrentSlide.Elements as IElement[]
                   ?? this.CurrentSlide.Elements.ToArray();
            if (_roamingElements.Any())
            {
                _roamingElements.StartOperation();
            }
            // Only this device's release can end the operation in OnDeviceUp.
            _deviceId = e.DeviceId;
        }

        protected override void OnDeviceMove(DeviceEventArgs e)
        {
            // Touch moves are skipped here, leaving touch panning to the manipulation handlers.
            if (e.IsTouch)
            {
                return;
            }
            // Steps are taken from the previous move point, not from the press point.
            var offset = e.Position - _movePosition;
            _movePosition = e.Position;
            if (_roamingElements.Any())
            {
                _roamingElements.Transform(new TransformDelta()
                {
                    Translation = (Vector)offset,
                });
            }
        }

        protected override void OnDeviceUp(DeviceEventArgs e)
        {
            if (_roamingElements.Any() && e.DeviceId == _deviceId)
            {
                var allowedOffset = 50d;
                // The squared distance is compared with 50, a radius of about 7.07: a move of
                // (5,5) gives 50 and does not end the operation, while (6,5) gives 61 and does.
                if (Math.Pow(e.Position.X - _downPosition.X, 2) + Math.Pow(e.Position.Y - _downPosition.Y, 2) > allowedOffset)
                {
                    _roamingElements.EndOperation();
                }
            }

            _downPosition = default(SlidePoint);
            _movePosition = default(SlidePoint);
        }

        private void Slide_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var ratio = 1d;
            // Any positive delta zooms in by 4% and any negative one zooms out by the same factor,
            // whatever its size; a zero delta leaves the ratio at 1.
            if (e.Delta > 0)
            {
                ratio *= 1.04;
            }
            else if (e.Delta < 0)
            {
                ratio /= 1.04;
            }

            if (ratio > 1 / 1.04 && ratio < 1.04)
            {
                ratio = 1;
            }
            // The range check runs on the cumulative ratio, and dividing back out gives the step
            // actually allowed: at a total of 2 with a wheel-up, 2.08 is checked, and if the range
            // returns 2 the step becomes 1 and nothing scales.
            ratio = State.PantographRatioRange.EnsureRatioIsInRange(_elementsScaleRatio * ratio)
                / _elementsScaleRatio;
            _elementsScaleRatio *= ratio;

            // Wheel zoom is centred on the middle of the slide, not on the pointer.
            var center = new Point(this.CurrentSlide.ActualWidth / 2, this.CurrentSlide.ActualHeight / 2);
            this.CurrentSlide.Elements.Transform(new TransformDelta()
            {
                Scale = new Vector(ratio, ratio),
                Center = center,
            });
        }
    }
}
