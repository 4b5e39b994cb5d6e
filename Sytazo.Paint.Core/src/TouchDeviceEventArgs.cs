/*
 * Device args for stylus and touch input; IsTouch is always true and the caller supplies the id.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    public class TouchDeviceEventArgs : DeviceEventArgs
    {
        public TouchDeviceEventArgs(SlidePoint position, InputEventArgs args, int deviceId)
            : base(position, args, deviceId)
        {
        }


        public override bool IsTouch => true;
    }
}
