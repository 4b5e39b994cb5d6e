/*
 * Watches device down and move input and switches the board into an eraser mode when the input
 * counts as an eraser gesture and activation is allowed. Its enabled flag, activation predicate,
 * gesture test and mode factory all come from the attached HighPrecisionEraserGestureSettings.
 * Activation clears the selection and turns off the current slide's CanRespond property. It also
 * subscribes to the eraser mode's ErasingCompleted event, whose handler restores CanRespond and
 * deactivates the mode.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public class HighPrecisionEraserGestureFilter : ActiveModeFilter, IAttachedSetting<HighPrecisionEraserGestureSettings>
    {
        public HighPrecisionEraserGestureFilter()
        {
            SetPriority(100);
            EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(200);
        }

        public HighPrecisionEraserGestureSettings Settings => this.GetSetting<HighPrecisionEraserGestureSettings>();

        protected override void OnSwitchOn()
        {
            // Rebuilt on every switch-on. The setting is passed as a lambda rather than the
            // delegate's current value.
            OnCanBeActivated = ModetoFilterCanBeActivated(() => Settings.OnCanErase);

            base.OnSwitchOn();
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // The gesture is tested on move as well as down, so a stroke can turn into erasing
            // after it has started. The base handler runs in every case.
            if (CanBeActivated() && Settings.IsEraserGesture(e))
            {
                ActivateTargetMode();
            }

            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (CanBeActivated() && Settings.IsEraserGesture(e))
            {
                ActivateTargetMode();
            }

            base.OnDeviceMove(e);
        }

        protected override void ActivateTargetMode()
        {
            CurrentSlide?.Unselect();
            base.ActivateTargetMode();
            // Set after the base activation and cleared again in the ErasingCompleted handler;
            // both paths tolerate a missing slide.
            CurrentSlide?.SetValue(Windows.Input.DeviceInputSource.CanRespondProperty, false);

            if (ActiveModeController.ActiveMode is HighPrecisionEraserMode eraserMode)
            {
                // Removing before adding keeps repeated activations on the same mode instance from
                // attaching the handler more than once.
                eraserMode.ErasingCompleted -= ErasingStratergyOnErasingCompleted;
                eraserMode.ErasingCompleted += ErasingStratergyOnErasingCompleted;
            }
        }

        private void ErasingStratergyOnErasingCompleted(object? sender, EventArgs eventArgs)
        {
            CurrentSlide?.ClearValue(Windows.Input.DeviceInputSource.CanRespondProperty);
            DeactivateTargetMode();
        }

        public override bool IsEnabled
        {
            // The flag lives in the settings object, so any other holder of those settings sees
            // the same value.
            get => Settings.IsEnabled;
            set => Settings.IsEnabled = value;
        }

        protected override Mode GetTargetMode()
        {
            var creator = Settings.EraserModeCreator;
            if (creator != null)
            {
                // A custom factory must return a mode; a null result throws. Without a factory, a
                // fresh HighPrecisionEraserMode is created on each call.
                return creator() ?? throw new InvalidOperationException("不能返回空的 ActiveMode。");
            }

            return new HighPrecisionEraserMode();
        }
    }
}
