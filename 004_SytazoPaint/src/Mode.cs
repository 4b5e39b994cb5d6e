/*
 * Base for input modes that gates device input and hit testing. Switching on a mode that has a
 * current slide and disallows element interaction disables hit testing through HitTestController.
 * Switching off restores it under the same test, so the two calls must stay paired. Down and up
 * events are dropped while IsInputLocked is set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint
{
    public abstract class Mode : InputProcessor
    {
        /// <summary>
        ///     获取或设置一个布尔值，表示模式上下文是否允许切换。
        /// </summary>
        public static bool IsModeLocked { get; set; }

        internal sealed override void SwitchOn()
        {
            if (CurrentSlide != null && !IsElementInteractionEnabled)
            {
                HitTestController.Disable();
            }
            base.SwitchOn();
        }

        internal sealed override void SwitchOff()
        {
            if (CurrentSlide != null && !IsElementInteractionEnabled)
            {
                HitTestController.Restore();
            }
            base.SwitchOff();
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (IsInputLocked)
            {
                return;
            }
            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // A move from a device that is not yet tracked is turned into a down event, unless
            // input is locked, and never reaches the base move handling.
            if (!ContainsDevice(e.Id))
            {
                if (!IsInputLocked)
                {
                    RaiseDeviceDown(e);
                }
                return;
            }
            base.OnDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (IsInputLocked)
            {
                return;
            }
            base.OnDeviceUp(e);
        }

        protected internal IModeHitTestController HitTestController { get; set; }

        /// <summary>
        /// 是否允许与几何图元交互。
        /// </summary>
        [DefaultValue(true)]
        protected internal virtual bool IsElementInteractionEnabled { get; set; } = true;

        protected bool IsTouchCursorVisible { get; set; } = true;
    }
}
