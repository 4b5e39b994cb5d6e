using System;
using System.Windows;

namespace Sytazo.Windows.UsbDevice;

/// <summary>
/// 设备更新状态检测
/// </summary>
public interface IUsbDeviceUpdated
{
    /// <summary>
    /// Usb设备更新事件
    /// </summary>
    event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

    /// <summary>
    /// 添加系统消息监听
    /// </summary>
    bool AddDeviceChangedHook(Window window);

    /// <summary>
    /// 卸载系统消息监听
    /// </summary>
    int RemoveDeviceChangeHook();
}
