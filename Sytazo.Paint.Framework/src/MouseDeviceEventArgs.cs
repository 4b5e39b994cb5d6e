using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示用鼠标引起的设备事件。
    /// </summary>
    public class MouseDeviceEventArgs : DeviceEventArgs
    {
        /// <summary>
        /// 初始化 <see cref="MouseDeviceEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="position">设备的位置。</param>
        /// <param name="args">输入事件参数。</param>
        public MouseDeviceEventArgs(Point position, InputEventArgs args)
            : base(position, args, int.MaxValue)
        {
        }

        /// <summary>
        /// 初始化 <see cref="MouseDeviceEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="position">设备的位置。</param>
        /// <param name="args">输入事件参数。</param>
        /// <param name="deviceId">设备的 Id。</param>
        public MouseDeviceEventArgs(Point position, InputEventArgs args, int deviceId)
            : base(position, args, deviceId)
        {
        }

        /// <summary>
        /// 获取一个值，该值表示设备是否为触摸设备。
        /// </summary>
        public override bool IsTouch
        {
            get { return false; }
        }
    }
}
