using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示触摸设备的事件参数。
    /// </summary>
    public class TouchDeviceEventArgs : DeviceEventArgs
    {
        /// <summary>
        /// 初始化 <see cref="TouchDeviceEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="position">设备的位置。</param>
        /// <param name="args">输入事件参数。</param>
        /// <param name="deviceId">设备的 Id。</param>
        public TouchDeviceEventArgs(Point position, InputEventArgs args, int deviceId)
            : base(position, args, deviceId)
        {
        }

        /// <summary>
        /// 获取一个值，该值表示设备是否为触摸设备。
        /// </summary>
        public override bool IsTouch
        {
            // Stylus input, pen as well as finger, is reported as touch.
            get { return true; }
        }
    }
}
