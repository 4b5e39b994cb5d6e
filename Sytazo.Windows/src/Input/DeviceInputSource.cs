/*
 * Merges mouse, stylus and touch routed events on one element into a single stream keyed by input
 * id. A down records the input in _inputs (the mouse uses a fixed id), each move updates its last
 * position, and an up or lost capture removes it. InputStarting and InputStarted fire only when
 * the first input arrives, and InputCompleted only when the last one leaves, so several
 * simultaneous touches form one session. The inherited CanRespond value is checked when an input
 * goes down and again every time a callback is raised. The handlers that Attach adds must be the
 * same ones that Detach removes.
 */
using System.Windows.Input;

namespace Sytazo.Windows.Input;

/// <summary>
///     把一个元素上的鼠标、触摸和触控笔事件合并为与设备无关的按下、移动、抬起和悬停输入。
///     触摸和触控笔提升出来的鼠标事件会被忽略，因此每次输入只报告一次。
///     触摸屏的触摸由触控笔事件报告（原始事件为 <see cref="StylusEventArgs" />，带原始触摸点，橡皮手势据此识别触摸面积），
///     其提升出来的触摸事件被忽略；只有不经触控笔的触摸设备（如 <see cref="MessageTouchDevice" />）才由触摸事件报告。
/// </summary>
public class DeviceInputSource
{
    /// <summary>
    ///     标识元素及其子元素是否响应设备输入的附加属性，默认为 true，可继承。
    ///     输入开始时目标不能响应，则整次输入被忽略；进行中的输入会被标记为 <see cref="VirtualDeviceType.LostCapture" />。
    /// </summary>
    public static readonly DependencyProperty CanRespondProperty = DependencyProperty.RegisterAttached(
        "CanRespond", typeof(bool), typeof(DeviceInputSource),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetCanRespond(DependencyObject element, bool value) => element.SetValue(CanRespondProperty, value);

    public static bool GetCanRespond(DependencyObject element) => (bool)element.GetValue(CanRespondProperty);

    /// <summary>
    /// A fixed id stands for the single mouse, so mouse input can share _inputs with stylus and
    /// touch device ids.
    /// </summary>
    private const int MouseId = -1;
    private readonly bool _handledEventsToo;
    /// <summary>
    /// The last known type, button and position of each live input. The position is reused when
    /// capture is lost and the event gives no usable one.
    /// </summary>
    private readonly Dictionary<int, (DeviceType Type, DeviceButton Button, Point Position)> _inputs = new();
    /// <summary>
    /// Ids whose down came from a touch event rather than a stylus event. Touch move, up and lost
    /// capture are acted on only for these, so a touch reported through stylus events is not ended
    /// twice.
    /// </summary>
    private readonly HashSet<int> _touchEventInputs = new();
    private EventHandler<DeviceInputEventArgs>? _down;
    private EventHandler<DeviceInputEventArgs>? _move;
    private EventHandler<DeviceInputEventArgs>? _up;
    private bool _isAttached;

    /// <summary>
    ///     为指定元素创建输入源。调用 <see cref="Attach(EventHandler{DeviceInputEventArgs},EventHandler{DeviceInputEventArgs},EventHandler{DeviceInputEventArgs})" /> 后开始报告输入。
    /// </summary>
    /// <param name="target">产生输入事件的元素。</param>
    /// <param name="handledEventsToo">是否也处理已被标记为已处理的事件。</param>
    public DeviceInputSource(UIElement target, bool handledEventsToo)
    {
        Target = target;
        _handledEventsToo = handledEventsToo;
    }

    /// <summary>
    ///     获取产生输入事件的元素。
    /// </summary>
    public UIElement Target { get; }

    /// <summary>
    ///     获取或设置计算输入位置所相对的元素；为 null 时相对于 <see cref="Target" />。
    /// </summary>
    public UIElement? Container { get; set; }

    /// <summary>
    ///     当没有其它输入时第一个输入按下之前发生。
    /// </summary>
    public event EventHandler<DeviceInputStartingEventArgs>? InputStarting;

    /// <summary>
    ///     当没有其它输入时第一个输入按下之后发生。
    /// </summary>
    public event EventHandler<DeviceInputStartedEventArgs>? InputStarted;

    /// <summary>
    ///     当最后一个输入抬起之后发生。
    /// </summary>
    public event EventHandler<DeviceInputCompletedEventArgs>? InputCompleted;

    /// <summary>
    ///     当设备未按下而在目标上移动时发生。
    /// </summary>
    public event EventHandler<DeviceInputEventArgs>? InputHover;

    /// <summary>
    ///     指定按下、移动、抬起的处理函数，并开始监听目标的输入事件。
    /// </summary>
    public void Attach(EventHandler<DeviceInputEventArgs> down, EventHandler<DeviceInputEventArgs> move, EventHandler<DeviceInputEventArgs> up)
    {
        _down = down;
        _move = move;
        _up = up;
        // A repeated Attach only swaps the callbacks. The routed handlers are added once.
        if (_isAttached)
        {
            return;
        }

        _isAttached = true;
        Target.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), _handledEventsToo);
        Target.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove), _handledEventsToo);
        Target.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp), _handledEventsToo);
        // The lost-capture handlers always receive handled events, so an interrupted input is
        // still closed.
        Target.AddHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
        Target.AddHandler(UIElement.StylusDownEvent, new StylusDownEventHandler(OnStylusDown), _handledEventsToo);
        Target.AddHandler(UIElement.StylusMoveEvent, new StylusEventHandler(OnStylusMove), _handledEventsToo);
        Target.AddHandler(UIElement.StylusInAirMoveEvent, new StylusEventHandler(OnStylusInAirMove), _handledEventsToo);
        Target.AddHandler(UIElement.StylusUpEvent, new StylusEventHandler(OnStylusUp), _handledEventsToo);
        Target.AddHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(OnTouchDown), _handledEventsToo);
        Target.AddHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(OnTouchMove), _handledEventsToo);
        Target.AddHandler(UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(OnTouchUp), _handledEventsToo);
        Target.AddHandler(UIElement.LostTouchCaptureEvent, new EventHandler<TouchEventArgs>(OnLostTouchCapture), true);
    }

    /// <summary>
    ///     停止监听目标的输入事件，并忘记进行中的输入。
    /// </summary>
    public void Detach()
    {
        // State is cleared even when not attached. Inputs in progress get no up callback and no
        // InputCompleted.
        _down = _move = _up = null;
        _inputs.Clear();
        _touchEventInputs.Clear();
        if (!_isAttached)
        {
            return;
        }

        _isAttached = false;
        // RemoveHandler compares delegates by target and method, so these new delegates remove the
        // ones added in Attach.
        Target.RemoveHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown));
        Target.RemoveHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove));
        Target.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
        Target.RemoveHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
        Target.RemoveHandler(UIElement.StylusDownEvent, new StylusDownEventHandler(OnStylusDown));
        Target.RemoveHandler(UIElement.StylusMoveEvent, new StylusEventHandler(OnStylusMove));
        Target.RemoveHandler(UIElement.StylusInAirMoveEvent, new StylusEventHandler(OnStylusInAirMove));
        Target.RemoveHandler(UIElement.StylusUpEvent, new StylusEventHandler(OnStylusUp));
        Target.RemoveHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(OnTouchDown));
        Target.RemoveHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(OnTouchMove));
        Target.RemoveHandler(UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(OnTouchUp));
        Target.RemoveHandler(UIElement.LostTouchCaptureEvent, new EventHandler<TouchEventArgs>(OnLostTouchCapture));
    }

    private IInputElement RelativeTo => Container ?? Target;

    #region 设备事件

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // A mouse event that carries a StylusDevice was promoted from stylus or touch, which is
        // already reported. A second mouse button pressed while one is down is ignored.
        if (e.StylusDevice != null || _inputs.ContainsKey(MouseId))
        {
            return;
        }

        // Capture is taken only for an accepted down, so a refused input does not take the mouse.
        if (Down(MouseId, DeviceType.Mouse, ToButton(e.ChangedButton), e.GetPosition(RelativeTo), null, e))
        {
            Target.CaptureMouse();
        }
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (e.StylusDevice != null)
        {
            return;
        }

        var position = e.GetPosition(RelativeTo);
        // A move reports the button recorded at down, not the current button state.
        if (_inputs.TryGetValue(MouseId, out var input))
        {
            Move(MouseId, input.Type, input.Button, position, null, e);
        }
        else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
        {
            InputHover?.Invoke(Target, new DeviceInputEventArgs(MouseId, position, DeviceType.Mouse, DeviceButton.None, null, e));
        }
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Only the button that started the input can end it. Releasing another button leaves the
        // input open.
        if (e.StylusDevice != null || !_inputs.TryGetValue(MouseId, out var input) || input.Button != ToButton(e.ChangedButton))
        {
            return;
        }

        // Up removes the entry before capture is released, so a LostMouseCapture that follows
        // finds no entry and cannot end the input a second time.
        Up(MouseId, e.GetPosition(RelativeTo), null, e, VirtualDeviceType.None);
        Target.ReleaseMouseCapture();
    }

    private void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        // Capture lost while the mouse input is live ends it at its last recorded position and
        // tags it LostCapture.
        if (_inputs.TryGetValue(MouseId, out var input) && e.StylusDevice == null)
        {
            Up(MouseId, input.Position, null, e, VirtualDeviceType.LostCapture);
        }
    }

    private void OnStylusDown(object sender, StylusDownEventArgs e)
    {
        if (_inputs.ContainsKey(e.StylusDevice.Id))
        {
            return;
        }

        // An inverted pen is the eraser, and that wins over a pressed barrel button.
        var button = e.Inverted ? DeviceButton.Eraser : IsBarrelPressed(e) ? DeviceButton.Right : DeviceButton.Left;
        // A stylus event from a touch-type tablet is reported as Touch and keeps its raw stylus
        // points.
        if (Down(e.StylusDevice.Id, IsTouch(e) ? DeviceType.Touch : DeviceType.Stylus, button, e.GetPosition(RelativeTo), e.GetStylusPoints(RelativeTo), e))
        {
            e.StylusDevice.Capture(Target);
        }
    }

    private void OnStylusMove(object sender, StylusEventArgs e)
    {
        if (_inputs.TryGetValue(e.StylusDevice.Id, out var input))
        {
            Move(e.StylusDevice.Id, input.Type, input.Button, e.GetPosition(RelativeTo), e.GetStylusPoints(RelativeTo), e);
        }
    }

    private void OnStylusInAirMove(object sender, StylusEventArgs e)
    {
        // Touch has no in-air state, and an input already down is reported through move instead.
        if (!IsTouch(e) && !_inputs.ContainsKey(e.StylusDevice.Id))
        {
            var button = IsBarrelPressed(e) ? DeviceButton.Right : DeviceButton.None;
            InputHover?.Invoke(Target, new DeviceInputEventArgs(e.StylusDevice.Id, e.GetPosition(RelativeTo), DeviceType.Stylus, button,
                e.GetStylusPoints(RelativeTo), e));
        }
    }

    private void OnStylusUp(object sender, StylusEventArgs e)
    {
        if (_inputs.ContainsKey(e.StylusDevice.Id))
        {
            Up(e.StylusDevice.Id, e.GetPosition(RelativeTo), e.GetStylusPoints(RelativeTo), e, VirtualDeviceType.None);
            // Only a capture held by Target is released, so captures held by other elements are
            // left alone.
            if (e.StylusDevice.Captured == Target)
            {
                e.StylusDevice.Capture(null);
            }
        }
    }

    private void OnTouchDown(object sender, TouchEventArgs e)
    {
        // Any live id is skipped, whether it came from an earlier touch down or from a stylus down
        // with the same id.
        if (_inputs.ContainsKey(e.TouchDevice.Id))
        {
            return;
        }

        var position = e.GetTouchPoint(RelativeTo).Position;
        if (Down(e.TouchDevice.Id, DeviceType.Touch, DeviceButton.Left, position, null, e))
        {
            // Recorded only for accepted downs, so the touch move and up handlers can tell
            // touch-event inputs apart from stylus-event ones.
            _touchEventInputs.Add(e.TouchDevice.Id);
            Target.CaptureTouch(e.TouchDevice);
        }
    }

    private void OnTouchMove(object sender, TouchEventArgs e)
    {
        if (_touchEventInputs.Contains(e.TouchDevice.Id) && _inputs.TryGetValue(e.TouchDevice.Id, out var input))
        {
            Move(e.TouchDevice.Id, input.Type, input.Button, e.GetTouchPoint(RelativeTo).Position, null, e);
        }
    }

    private void OnTouchUp(object sender, TouchEventArgs e)
    {
        // Remove both tests and clears membership, so a later up or lost capture for the same id
        // is ignored.
        if (_inputs.ContainsKey(e.TouchDevice.Id) && _touchEventInputs.Remove(e.TouchDevice.Id))
        {
            Up(e.TouchDevice.Id, e.GetTouchPoint(RelativeTo).Position, null, e, VirtualDeviceType.None);
            // Released after Up, so the LostTouchCapture that follows finds the id gone from
            // _touchEventInputs and does nothing.
            Target.ReleaseTouchCapture(e.TouchDevice);
        }
    }

    private void OnLostTouchCapture(object sender, TouchEventArgs e)
    {
        // Ends a touch-event input whose capture was taken away, at its last recorded position,
        // tagged LostCapture.
        if (_inputs.TryGetValue(e.TouchDevice.Id, out var input) && _touchEventInputs.Remove(e.TouchDevice.Id))
        {
            Up(e.TouchDevice.Id, input.Position, null, e, VirtualDeviceType.LostCapture);
        }
    }

    #endregion

    #region 统一的输入流程

    private bool Down(int id, DeviceType type, DeviceButton button, Point position, IEnumerable<StylusPoint>? points, InputEventArgs e)
    {
        // Checked before anything is recorded. A refused down leaves no entry, so its moves and up
        // are ignored as well.
        if (!GetCanRespond(Target))
        {
            return false;
        }

        // Read before inserting, so the session events fire once per session. Two fingers give one
        // InputStarting and one InputStarted, both on the first finger.
        var isFirst = _inputs.Count == 0;
        if (isFirst)
        {
            InputStarting?.Invoke(Target, new DeviceInputStartingEventArgs(id, type, button));
        }

        // The entry exists before InputStarted and the down callback run.
        _inputs[id] = (type, button, position);
        if (isFirst)
        {
            InputStarted?.Invoke(Target, new DeviceInputStartedEventArgs(id, type, button));
        }

        Raise(_down, new DeviceInputEventArgs(id, position, type, button, points, e));
        return true;
    }

    private void Move(int id, DeviceType type, DeviceButton button, Point position, IEnumerable<StylusPoint>? points, InputEventArgs e)
    {
        _inputs[id] = (type, button, position);
        Raise(_move, new DeviceInputEventArgs(id, position, type, button, points, e));
    }

    private void Up(int id, Point position, IEnumerable<StylusPoint>? points, InputEventArgs e, VirtualDeviceType virtualType)
    {
        // Callers check that the id exists first, because the indexer throws for an unknown id.
        var input = _inputs[id];
        _inputs.Remove(id);
        // Type and button come from the down record, so the up reports the same button as the down
        // did.
        var args = new DeviceInputEventArgs(id, position, input.Type, input.Button, points, e) { VirtualType = virtualType };
        Raise(_up, args);
        // Completion fires after the last up callback. With two fingers, the first up gives only
        // an up callback, and the second gives an up callback and then InputCompleted.
        if (_inputs.Count == 0)
        {
            // Uses args.VirtualType, which Raise may have changed to LostCapture.
            InputCompleted?.Invoke(Target, new DeviceInputCompletedEventArgs(input.Type, input.Button, args.VirtualType));
        }
    }

    private void Raise(EventHandler<DeviceInputEventArgs>? handler, DeviceInputEventArgs args)
    {
        // A virtual type set by the caller is kept. Only an ordinary event on a target that has
        // stopped responding is relabelled LostCapture, and the callback still runs.
        if (args.VirtualType == VirtualDeviceType.None && !GetCanRespond(Target))
        {
            args.VirtualType = VirtualDeviceType.LostCapture;
        }

        handler?.Invoke(Target, args);
    }

    /// <summary>
    /// A tablet of touch type reports fingers through stylus events.
    /// </summary>
    private static bool IsTouch(StylusEventArgs e) => e.StylusDevice.TabletDevice?.Type == TabletDeviceType.Touch;

    /// <summary>
    /// The barrel button is found by the GUID of its stylus point property among the device's
    /// buttons.
    /// </summary>
    private static bool IsBarrelPressed(StylusEventArgs e)
        => e.StylusDevice.StylusButtons.Any(x => x.Guid == StylusPointProperties.BarrelButton.Id && x.StylusButtonState == StylusButtonState.Down);

    /// <summary>
    /// The X buttons and any other button map to None.
    /// </summary>
    private static DeviceButton ToButton(MouseButton button) => button switch
    {
        MouseButton.Left => DeviceButton.Left,
        MouseButton.Right => DeviceButton.Right,
        MouseButton.Middle => DeviceButton.Middle,
        _ => DeviceButton.None,
    };

    #endregion
}
