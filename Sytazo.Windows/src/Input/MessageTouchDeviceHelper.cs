/*
 * Keeps at most one MessageTouchDevice per window by storing it in an attached dependency property
 * on that window and creating it lazily on first request. Remove resets the stored value to null,
 * so the next GetDevice call builds a new device.
 */
using System.Windows;

#pragma warning disable CS8618

namespace Sytazo.Windows.Input;

/// <summary>
///     表示消息触控设备的帮助器。
/// </summary>
internal static class MessageTouchDeviceHelper
{
    /// <summary>
    ///     表示设备的附加属性。
    /// </summary>
    public static readonly DependencyProperty WindowTouchDeviceProperty =
        DependencyProperty.RegisterAttached(
            "WindowTouchDevice", typeof(MessageTouchDevice), typeof(MessageTouchDeviceHelper),
            new PropertyMetadata(null));

    /// <summary>
    ///     获取或构建响应指定设备的触控设备。
    /// </summary>
    /// <param name="window">窗口。</param>
    /// <param name="dwId">配置该设备需要的 ID。</param>
    /// <returns></returns>
    public static MessageTouchDevice GetDevice(Window window, int dwId)
    {
        // dwId is used only when a device has to be created. If a device is already stored, it is
        // returned as it is, even when a later call passes a different dwId.
        var device = GetWindowTouchDevice(window);
        if (device == null)
        {
            device = new MessageTouchDevice(dwId, window);
            // Storing the new device in the property makes later calls for the same window return
            // this same instance.
            SetWindowTouchDevice(window, device);
        }
        return device;
    }

    /// <summary>
    ///     删除已经配置过的触控设备。
    /// </summary>
    /// <param name="window">已经配置过的窗口。</param>
    public static void Remove(Window window)
    {
        // Null is the property's default, so after this call GetDevice treats the window as having
        // no device.
        SetWindowTouchDevice(window, null);
    }

    /// <summary>
    ///     设置窗口的触控设备。
    /// </summary>
    /// <param name="element">附加依赖属性的目标对象。</param>
    /// <param name="value">依赖属性的值。</param>
    public static void SetWindowTouchDevice(DependencyObject element, MessageTouchDevice value)
        => element.SetValue(WindowTouchDeviceProperty, value);

    /// <summary>
    ///     获取窗口的触控设备。
    /// </summary>
    /// <param name="element">要提供依赖属性值的对象。</param>
    /// <returns>该依赖属性的值。</returns>
    public static MessageTouchDevice GetWindowTouchDevice(DependencyObject element)
        => (MessageTouchDevice)element.GetValue(WindowTouchDeviceProperty);
}
