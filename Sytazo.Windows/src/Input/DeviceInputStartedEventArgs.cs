/*
 * Event data raised once a device input has started, built from an id, a device type and a button.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
/// 输入开始事件
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class DeviceInputStartedEventArgs : DeviceInputEventArgs
{
    /// <summary>
    /// The body is empty, so the values passed to the base are the only state this constructor
    /// sets.
    /// </summary>
    public DeviceInputStartedEventArgs(int id, DeviceType type, DeviceButton button) : base(id, type, button)
    {
    }

    #region 属性

    private Point Position { get; }
    private InputEventArgs OriginEventArgs { get; }

    #endregion
}
