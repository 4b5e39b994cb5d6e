namespace Sytazo.Windows.UsbDevice;

/// <summary>
/// 设备更新操作类型
/// </summary>
public enum DeviceUpdatedType
{
    /// <summary>
    /// 改变
    /// </summary>
    DeviceChanged,

    /// <summary>
    /// 移除
    /// </summary>
    DeviceRemoved,

    /// <summary>
    /// 加入
    /// </summary>
    DeviceArrival
}
