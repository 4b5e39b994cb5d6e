/*
 * Adapts a DeviceInputSource to the ModeInputSource events: each device down, move, hover and up
 * callback is converted with ModeInputEventArgs.FromDeviceInput and re-raised through the matching
 * Raise method. OnAttached replaces any earlier device source with a new one bound to the given
 * element, and OnDetaching detaches it and clears the field. Container is copied when the source
 * is created and copied again when input starts or a hover arrives, so the device source works
 * with the current Container value.
 */
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示设备输入的 <see cref="ModeInputSource"/>。
    /// </summary>
    public sealed class DeviceModeInputSource : ModeInputSource
    {
        private DeviceInputSource _inputSource;

        /// <summary>
        /// 将 <see cref="DeviceModeInputSource"/> 连接到指定的 <see cref="System.Windows.UIElement"/>。
        /// </summary>
        /// <param name="eventSource">设备输入事件源。</param>
        protected override void OnAttached(System.Windows.UIElement eventSource)
        {
            // Re-attaching first unhooks and detaches the previous device source so that its
            // callbacks stop raising events on this instance.
            if (_inputSource != null)
            {
                _inputSource.InputStarting -= InputStarting;
                _inputSource.Detach();
            }

            _inputSource = new DeviceInputSource(eventSource, false) { Container = Container };
            _inputSource.InputStarting += InputStarting;
            _inputSource.Attach(InputDown, InputMove, InputUp);
            _inputSource.InputHover += InputHover;
        }

        /// <summary>
        /// 断开 <see cref="DeviceModeInputSource"/> 的连接。
        /// </summary>
        protected override void OnDetaching()
        {
            if (_inputSource != null)
            {
                _inputSource.InputStarting -= InputStarting;
                _inputSource.Detach();
            }

            _inputSource = null;
        }

        private void InputStarting(object sender, DeviceInputStartingEventArgs e)
        {
            _inputSource.Container = Container;
        }

        private void InputDown(object sender, DeviceInputEventArgs e)
        {
            RaiseInputDown(ModeInputEventArgs.FromDeviceInput(e));
        }

        private void InputMove(object sender, DeviceInputEventArgs e)
        {
            RaiseInputMove(ModeInputEventArgs.FromDeviceInput(e));
        }

        private void InputHover(object sender, DeviceInputEventArgs e)
        {
            _inputSource.Container = Container;
            RaiseInputHover(ModeInputEventArgs.FromDeviceInput(e));
        }

        private void InputUp(object sender, DeviceInputEventArgs e)
        {
            RaiseInputUp(ModeInputEventArgs.FromDeviceInput(e));
        }
    }
}
