namespace Sytazo.Windows.UsbDevice;

/// <summary>
/// Usb设备更新事件参数
/// </summary>
public class DeviceUpdatedEventArgs : EventArgs
{
    public DeviceUpdatedEventArgs(DeviceUpdatedType type) => Type = type;

    /// <summary>
    /// 设备更新操作类型
    /// </summary>
    public DeviceUpdatedType Type { get; }
}
