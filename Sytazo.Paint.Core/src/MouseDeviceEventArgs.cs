/*
 * Device args for mouse input; IsTouch is false and the id defaults to int.MinValue.
 */
using System.Windows.Input;

namespace Sytazo.Paint
{
    public class MouseDeviceEventArgs: DeviceEventArgs
    {
        public MouseDeviceEventArgs(SlidePoint position, InputEventArgs args, int deviceId = int.MinValue)
            : base(position, args, deviceId)
        {
        }

        public override bool IsTouch => false;
    }
}
