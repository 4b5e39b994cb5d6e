/*
 * Sits on a DeviceInputSource and turns its down, move and up stream into tap and drag callbacks,
 * using a converter created fresh on each accepted down. Only one input id is followed at a time;
 * other ids are ignored until that input lifts. _completedType records how the gesture ended and
 * is put on InputCompleted, which the source raises after its up callback has run. Attach starts
 * listening. Detach drops the handlers and any gesture in progress.
 */
namespace Sytazo.Windows.Input;

/// <summary>
///     表示处理拖动输入的方法。
/// </summary>
public delegate void DeviceInputDragEventHandler(object sender, DeviceInputDragEventArgs e);

/// <summary>
///     在 <see cref="DeviceInputSource" /> 之上把一次输入区分为点击或拖动。移动超过当前设备的容差后才算拖动；
///     抬起时总会报告拖动结束，点击时其 <see cref="DeviceInputEventArgs.VirtualType" /> 为 <see cref="VirtualDeviceType.Tap" />。
///     同时只跟踪第一个按下的输入。
/// </summary>
public class DeviceInputDragTapSource
{
    private readonly DeviceInputSource _source;
    private readonly DeviceInputDoubleDifferentialValue _tolerance;
    private DeviceInputDragEventHandler? _dragStarted;
    private DeviceInputDragEventHandler? _dragDelta;
    private DeviceInputDragEventHandler? _dragCompleted;
    private DeviceInputEventArgs? _current;
    private DownMoveUpToDragTapEventConverter? _converter;
    private VirtualDeviceType _completedType;

    /// <summary>
    ///     为指定元素创建点击拖动输入源。
    /// </summary>
    /// <param name="target">产生输入事件的元素。</param>
    /// <param name="tolerance">各设备区分点击与拖动的容差。</param>
    /// <param name="handledEventsToo">是否也处理已被标记为已处理的事件。</param>
    public DeviceInputDragTapSource(UIElement target, DeviceInputDoubleDifferentialValue tolerance, bool handledEventsToo)
    {
        // A null tolerance falls back to DeviceInputDoubleDifferentialValue.DragTolerance.
        _tolerance = tolerance ?? DeviceInputDoubleDifferentialValue.DragTolerance;
        _source = new DeviceInputSource(target, handledEventsToo);
        _source.InputStarting += (s, e) => InputStarting?.Invoke(s, e);
        // The source's own virtual type is replaced by _completedType, which the up handling has
        // just set, because the source raises InputCompleted after its up callback.
        _source.InputCompleted += (s, e) => InputCompleted?.Invoke(s, new DeviceInputCompletedEventArgs(e.Type, e.Button, _completedType));
    }

    /// <summary>
    ///     获取或设置计算输入位置所相对的元素；为 null 时相对于目标元素。
    /// </summary>
    public UIElement? Container
    {
        get => _source.Container;
        set => _source.Container = value;
    }

    /// <summary>
    ///     当没有其它输入时第一个输入按下之前发生。
    /// </summary>
    public event EventHandler<DeviceInputStartingEventArgs>? InputStarting;

    /// <summary>
    ///     当最后一个输入抬起之后发生；点击或被取消的输入其虚拟类型为 <see cref="VirtualDeviceType.Tap" />，拖动为 <see cref="VirtualDeviceType.Move" />。
    /// </summary>
    public event EventHandler<DeviceInputCompletedEventArgs>? InputCompleted;

    /// <summary>
    ///     指定拖动开始、拖动、拖动结束的处理函数，并开始监听输入。
    /// </summary>
    public void Attach(DeviceInputDragEventHandler dragStarted, DeviceInputDragEventHandler dragDelta, DeviceInputDragEventHandler dragCompleted)
    {
        _dragStarted = dragStarted;
        _dragDelta = dragDelta;
        _dragCompleted = dragCompleted;
        _source.Attach(OnDown, OnMove, OnUp);
    }

    /// <summary>
    ///     停止监听输入。
    /// </summary>
    public void Detach()
    {
        _source.Detach();
        _dragStarted = _dragDelta = _dragCompleted = null;
        _converter = null;
        _current = null;
    }

    /// <summary>
    ///     取消当前输入：它立即按点击结束，此后直到抬起的移动都被忽略。
    /// </summary>
    public void Cancel()
    {
        // Acts only while a gesture is live. Setting _converter to null makes later moves and the
        // up skip it. _current is kept, so other inputs are still ignored until this one lifts.
        if (_current is { } current && _converter is not null)
        {
            _completedType = VirtualDeviceType.Tap;
            _converter = null;
            // Origin and current are both the last position, and both vectors are zero, so
            // handlers see no movement.
            _dragCompleted?.Invoke(this, new DeviceInputDragEventArgs(current.Id, current.Type, current.Button,
                current.Position, current.Position, new Vector(), new Vector()) { VirtualType = VirtualDeviceType.Tap });
        }
    }

    private void OnDown(object sender, DeviceInputEventArgs e)
    {
        // A second finger or device is ignored while one is followed, and so are its later moves
        // and up, since their id does not match.
        if (_current is not null)
        {
            return;
        }

        _current = e;
        // Reset on every down, so a gesture that never starts a drag reports Tap. Complete
        // overwrites it with Move when a drag ends.
        _completedType = VirtualDeviceType.Tap;
        // The tolerance is chosen by device. Any type other than mouse or stylus uses the touch
        // value.
        var tolerance = e.Type switch
        {
            DeviceType.Mouse => _tolerance.Mouse,
            DeviceType.Stylus => _tolerance.Stylus,
            _ => _tolerance.Touch,
        };
        // The four callbacks are: tap completion with zero vectors, drag start, drag delta and
        // drag completion. All except the tap are tagged Move.
        _converter = new DownMoveUpToDragTapEventConverter(
            (origin, current) => Complete(origin, current, new Vector(), new Vector(), VirtualDeviceType.Tap),
            (origin, current, toOrigin, toLast) => Raise(_dragStarted, origin, current, toOrigin, toLast, VirtualDeviceType.Move),
            (origin, current, toOrigin, toLast) => Raise(_dragDelta, origin, current, toOrigin, toLast, VirtualDeviceType.Move),
            (origin, current, toOrigin, toLast) => Complete(origin, current, toOrigin, toLast, VirtualDeviceType.Move));
        _converter.Down(e.Position, tolerance);
    }

    private void OnMove(object sender, DeviceInputEventArgs e)
    {
        if (_current?.Id == e.Id)
        {
            // Updated before forwarding, so Raise reports the id, type and button of the latest
            // event.
            _current = e;
            _converter?.Move(e.Position);
        }
    }

    private void OnUp(object sender, DeviceInputEventArgs e)
    {
        if (_current?.Id == e.Id)
        {
            // Set before the converter runs so its callbacks read this up event. It is cleared
            // only after the converter returns.
            _current = e;
            _converter?.Up(e.Position);
            _converter = null;
            _current = null;
        }
    }

    private void Complete(Point origin, Point current, Vector toOrigin, Vector toLast, VirtualDeviceType type)
    {
        // Stored before the handler runs, so InputCompleted, which the source raises later,
        // carries the same type as this callback.
        _completedType = type;
        Raise(_dragCompleted, origin, current, toOrigin, toLast, type);
    }

    private void Raise(DeviceInputDragEventHandler? handler, Point origin, Point current, Vector toOrigin, Vector toLast, VirtualDeviceType type)
    {
        // Relies on _current being set, which is true while OnDown, OnMove or OnUp forwards to the
        // converter.
        var e = _current!;
        handler?.Invoke(this, new DeviceInputDragEventArgs(e.Id, e.Type, e.Button, origin, current, toOrigin, toLast) { VirtualType = type });
    }
}
