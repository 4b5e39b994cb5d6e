/*
 * Feeds touch positions given in window coordinates into WPF's touch input as a TouchDevice. Down,
 * Move and Up each store the position and action before calling the base report method, because
 * the base class reads them back through GetTouchPoint while it raises events. Down activates the
 * device on the window's presentation source if it is not already active, and Up deactivates it
 * after reporting.
 */
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     表示由窗口消息（WM_TOUCH）驱动的触摸设备。位置以窗口坐标报告，通过 <see cref="Down" />、<see cref="Move" />、<see cref="Up" /> 送入。
/// </summary>
public sealed class MessageTouchDevice : TouchDevice
{
    private Point _position;
    private TouchAction _action = TouchAction.Up;

    /// <summary>
    ///     为指定窗口创建编号为 <paramref name="id" /> 的触摸设备。
    /// </summary>
    public MessageTouchDevice(int id, Window window) : base(id)
    {
        Window = window;
    }

    /// <summary>
    ///     获取接收该设备消息的窗口。
    /// </summary>
    public Window Window { get; }

    /// <summary>
    ///     报告触点按下。
    /// </summary>
    public void Down(Point positionInWindow)
    {
        _position = positionInWindow;
        _action = TouchAction.Down;
        if (!IsActive)
        {
            SetActiveSource(PresentationSource.FromVisual(Window));
            Activate();
        }

        ReportDown();
    }

    /// <summary>
    ///     报告触点移动。
    /// </summary>
    public void Move(Point positionInWindow)
    {
        _position = positionInWindow;
        _action = TouchAction.Move;
        ReportMove();
    }

    /// <summary>
    ///     报告触点抬起。
    /// </summary>
    public void Up(Point positionInWindow)
    {
        _position = positionInWindow;
        _action = TouchAction.Up;
        ReportUp();
        if (IsActive)
        {
            Deactivate();
        }
    }

    public override TouchPoint GetTouchPoint(IInputElement relativeTo)
    {
        // Positions are converted only for visuals inside the window; the window itself,
        // non-visual elements and elements outside it receive the raw window coordinates.
        var position = relativeTo is Visual visual && visual != Window && Window.IsAncestorOf(visual)
            ? Window.TransformToDescendant(visual).Transform(_position)
            : _position;
        return new TouchPoint(this, position, new Rect(position, new Size(1, 1)), _action);
    }

    public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        => new() { GetTouchPoint(relativeTo) };
}
