/*
 * Event data for an input that is starting, which its summary also marks as the start of the flow.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
/// 输入开始事件，流程开始事件
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class DeviceInputStartingEventArgs : DeviceInputEventArgs
{
    /// <summary>
    /// Only the base is initialised, so the position-free base overload is the only source of this
    /// event's state.
    /// </summary>
    public DeviceInputStartingEventArgs(int id, DeviceType type, DeviceButton button) : base(id, type, button)
    {
    }

    #region 属性

    private Point Position { get; }
    private InputEventArgs OriginEventArgs { get; }

    #endregion
}
