/*
 * Event data for the end of a device input, holding the device type, button and virtual device
 * type but no id of its own.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
/// 输入结束事件
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class DeviceInputCompletedEventArgs : DeviceInputEventArgs
{
    /// <summary>
    /// The id is fixed at -1 because the constructor takes none, and the base overload without a
    /// position is used.
    /// </summary>
    public DeviceInputCompletedEventArgs(DeviceType type, DeviceButton button, VirtualDeviceType virtualType) : base(-1, type, button)
    {
        VirtualType = virtualType;
    }

    #region 属性

    private Point Position { get; }
    private InputEventArgs OriginEventArgs { get; }
    private int Id { get; }

    #endregion
}
