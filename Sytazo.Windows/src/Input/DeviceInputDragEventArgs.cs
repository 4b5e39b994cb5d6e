/*
 * Event data for a drag. It keeps the point where the drag began and two displacement vectors, one
 * measured from that origin and one from the last reported point, while the current point goes to
 * the base.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Sytazo.Windows.Input;

/// <summary>
/// 拖拽事件
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public class DeviceInputDragEventArgs : DeviceInputEventArgs
{
    /// <summary>
    /// Both offsets are stored exactly as passed and are not computed from the two points, so
    /// callers must keep them consistent.
    /// </summary>
    public DeviceInputDragEventArgs(int id, DeviceType type, DeviceButton button, Point originPosition, Point currentPosition, Vector offsetToOrigin, Vector offsetToLast) : base(id, currentPosition, type, button)
    {
        OriginPosition = originPosition;
        OffsetToOrigin = offsetToOrigin;
        OffsetToLast = offsetToLast;
    }

    #region 属性

    /// <summary>
    /// The public setters allow these values to be changed after construction.
    /// </summary>
    public Point OriginPosition { get; set; }
    public Vector OffsetToOrigin { get; set; }
    public Vector OffsetToLast { get; set; }
    #endregion
}
