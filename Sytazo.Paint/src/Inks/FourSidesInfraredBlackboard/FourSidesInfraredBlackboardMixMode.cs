/*
 * Mixes three input modes for a touch board. Touch contacts with an id of at least 256 draw with a
 * soft pen, or erase when the eraser-gesture callback says so. Every other device also erases
 * under the same check and otherwise goes to the screen mode passed to the constructor. The choice
 * is made on device down and recorded per input id in two sets, which move and up consult, so a
 * contact stays with one sub-mode until it lifts. Switching on gives each sub-mode the current
 * slide and hit-test controller before starting it; switching off stops all three.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;


namespace Sytazo.Paint.Inks.FourSidesInfraredBlackboard
{
    public class FourSidesInfraredBlackboardMixMode : Mode
    {
        /// <summary>
        /// Touch ids at or above this value count as blackboard contacts, which draw instead of
        /// going to the screen mode.
        /// </summary>
        public const int BlackboardTouchPointIDOffset = 256;
        private readonly SoftPenMode m_softPenMode;
        private readonly ModeControllerOperationProxy m_softPenModeProxy;

        private readonly EraserMode m_onlyEraserMode;
        private readonly ModeControllerOperationProxy m_onlyEraserModeProxy;

        private readonly Mode m_screenMode;
        private readonly ModeControllerOperationProxy m_screenModeProxy;

        /// <summary>
        /// Read from the board in OnSwitchOn, so the device handlers depend on the mode having been
        /// switched on first.
        /// </summary>
        private EraserGestureSettings m_eraserGestureSettings;
        private bool m_isElementInteractionEnabled;

        /// <summary>
        /// Element interaction is off and the touch cursor is hidden here, so OnSwitchOn disables
        /// the hit-test controller.
        /// </summary>
        public FourSidesInfraredBlackboardMixMode([NotNull] Mode screenMode) : this(screenMode,
            new ModeSettings() {IsElementInteractionEnabled = false, IsTouchCursorVisible = false})
        {
        }

        /// <summary>
        /// Hold the ids of inputs routed to the eraser or the soft pen on down. A HashSet ignores a
        /// repeated id. Ids found in neither set go to the screen mode.
        /// </summary>
        private readonly HashSet<int> m_eraserInteractionInputId = new HashSet<int>();
        private readonly HashSet<int> m_drawingInteractionInputId = new HashSet<int>();

        public FourSidesInfraredBlackboardMixMode([NotNull] Mode screenMode, ModeSettings modeSettings) : base(modeSettings)
        {
            this.m_softPenMode = new SoftPenMode();
            this.m_softPenModeProxy = new ModeControllerOperationProxy(this.m_softPenMode);
            this.m_onlyEraserMode = new EraserMode();
            this.m_onlyEraserModeProxy = new ModeControllerOperationProxy(this.m_onlyEraserMode);

            this.m_screenMode = screenMode;
            this.m_screenModeProxy = new ModeControllerOperationProxy(this.m_screenMode);

            // Only this flag is kept from the settings; OnSwitchOn uses it to choose between
            // Restore and Disable.
            this.m_isElementInteractionEnabled = modeSettings.IsElementInteractionEnabled;
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && e.Id >= BlackboardTouchPointIDOffset)
            {
                // The callback result is nullable. A missing callback or a null result counts as
                // "not an eraser gesture".
                var eraser = m_eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(e, this.CurrentSlide);
                if (eraser != null && eraser.Value)
                {
                    // The id is recorded in the finally step, so even if the eraser throws on
                    // down, later moves and the up still reach the eraser.
                    this.DoWithFinally(() =>
                    {
                        this.m_onlyEraserMode.RaiseDeviceDown(e);
                    }, () => { this.m_eraserInteractionInputId.Add(e.Id); });
                }
                else
                {
                    this.DoWithFinally(() =>
                    {
                        this.m_softPenMode.RaiseDeviceDown(e);
                    }, () => { this.m_drawingInteractionInputId.Add(e.Id); });
                }
            }
            else
            {
                var eraser = m_eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(e, this.CurrentSlide);
                if (eraser != null && eraser.Value)
                {
                    this.DoWithFinally(() =>
                    {
                        this.m_onlyEraserMode.RaiseDeviceDown(e);
                    }, () => { this.m_eraserInteractionInputId.Add(e.Id); });
                }
                else
                {
                    // This id goes into neither set, and its moves and up fall through to the
                    // screen mode.
                    this.m_screenMode.RaiseDeviceDown(e);
                }
            }

            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (this.m_eraserInteractionInputId.Contains(e.Id))
            {
                this.m_onlyEraserMode.RaiseDeviceMove(e);
            }
            else if (this.m_drawingInteractionInputId.Contains(e.Id))
            {
                this.m_softPenMode.RaiseDeviceMove(e);
            }
            else
            {
                this.m_screenMode.RaiseDeviceMove(e);
            }

            base.OnDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (this.m_eraserInteractionInputId.Contains(e.Id))
            {
                // Removal sits in the finally step, so a sub-mode that throws on up still releases
                // the id for its next down.
                this.DoWithFinally(() => { this.m_onlyEraserMode.RaiseDeviceUp(e); },
                    () => { this.m_eraserInteractionInputId.Remove(e.Id); });
            }
            else if (this.m_drawingInteractionInputId.Contains(e.Id))
            {
                this.DoWithFinally(() => { this.m_softPenMode.RaiseDeviceUp(e); },
                    () => { this.m_drawingInteractionInputId.Remove(e.Id); });
            }
            else
            {
                m_screenMode.RaiseDeviceUp(e);
            }

            base.OnDeviceUp(e);
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            this.m_eraserGestureSettings = this.GetBoard().GetSettings<EraserGestureSettings>();

            this.m_softPenModeProxy.SetCurrentSlide(CurrentSlide);
            this.m_softPenModeProxy.SetHitTestController(HitTestController);
            this.m_softPenMode.SwitchOn();

            this.m_onlyEraserModeProxy.SetCurrentSlide(CurrentSlide);
            this.m_onlyEraserModeProxy.SetHitTestController(HitTestController);
            this.m_onlyEraserMode.SwitchOn();

            this.m_screenModeProxy.SetCurrentSlide(CurrentSlide);
            this.m_screenModeProxy.SetHitTestController(HitTestController);
            this.m_screenMode.SwitchOn();

            // Applied after all three sub-modes have switched on, so it is the last hit-test
            // change this method makes.
            if (this.m_isElementInteractionEnabled)
            {
                HitTestController.Restore();
            }
            else
            {
                HitTestController.Disable();
            }
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            this.m_softPenMode.SwitchOff();
            this.m_onlyEraserMode.SwitchOff();
            this.m_screenMode.SwitchOff();
        }

        /// <summary>
        /// Runs finallyAction whether or not action throws; an exception from action still
        /// propagates once finallyAction has run.
        /// </summary>
        private void DoWithFinally(Action action, Action finallyAction)
        {
            try
            {
                action.Invoke();
            }
            finally
            {
                finallyAction.Invoke();
            }
        }
    }
}
