/*
 * Listens to the five WPF manipulation events of one UIElement and raises each again as its own
 * event, wrapped in a matching Device…EventArgs that keeps the original args. Before raising,
 * OnRaising reads DeviceInputSource.CanRespondProperty on the target. When that property is false,
 * the wrapper's VirtualType is set to LostCapture, so subscribers can tell that the element is not
 * responding. The constructor subscribes at once. Attach and Detach can be called again later to
 * resume or stop forwarding.
 */
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;

#pragma warning disable CS8618

namespace Sytazo.Windows.Input;

/// <summary>
///     表示可以响应操作事件的输入设备伪设备。
/// </summary>
public class DeviceManipulationInputSource
{
    #region 构造函数与共有方法

    /// <summary>
    ///     初始化 <see cref="T:Sytazo.Windows.Input.DeviceManipulationInputSource" /> 类型的新实例。你必须在构造前就确定目标对象。
    /// </summary>
    /// <param name="target">目标的目标元素对象。</param>
    /// <exception cref="T:System.ArgumentNullException">如果指定的目标对象是 null。</exception>
    public DeviceManipulationInputSource([NotNull] UIElement target)
    {
        // This check must come before the assignment, because Attach dereferences Target right
        // away.
        if (target == null)
        {
            throw new ArgumentNullException(nameof(target));
        }
        Target = target;
        // Forwarding starts as soon as the object exists, so callers do not need to call Attach
        // themselves.
        Attach();
    }

    /// <summary>
    ///     获取该伪设备源绑定的目标对象。
    /// </summary>
    public UIElement Target { get; }

    /// <summary>
    ///     当操作已经开始后触发。
    /// </summary>
    public event EventHandler<DeviceManipulationStartedEventArgs>? ManipulationStarted;

    /// <summary>
    ///     当操作启动惯性后触发。
    /// </summary>
    public event EventHandler<DeviceManipulationInertiaStartingEventArgs>? ManipulationInertiaStarting;

    /// <summary>
    ///     当操纵即将开始时触发。
    /// </summary>
    public event EventHandler<DeviceManipulationStartingEventArgs>? ManipulationStarting;

    /// <summary>
    ///     当操纵随时间发生之后触发。
    /// </summary>
    public event EventHandler<DeviceManipulationDeltaEventArgs>? ManipulationDelta;

    /// <summary>
    ///     当操作已经完成后触发。
    /// </summary>
    public event EventHandler<DeviceManipulationCompletedEventArgs>? ManipulationCompleted;

    /// <summary>
    ///     将操作伪设备绑定到目标对象上。一般该操作已经构造函数中自动执行。
    /// </summary>
    public void Attach()
    {
        var uiElement = Target;
        // Removing the handlers first keeps repeated Attach calls from subscribing twice, which
        // would raise each event twice. Removing handlers that were never added has no effect, so
        // this also works on the first call from the constructor.
        Detach();
        uiElement.ManipulationStarted           += OnManipulationStarted;
        uiElement.ManipulationInertiaStarting   += OnManipulationInertiaStarting;
        uiElement.ManipulationStarting          += OnManipulationStarting;
        uiElement.ManipulationDelta             += OnManipulationDelta;
        uiElement.ManipulationCompleted         += OnManipulationCompleted;
    }

    /// <summary>
    ///     取消该操作伪设备与目标对象的绑定，以避免处理不一致的冲突。
    /// </summary>
    public void Detach()
    {
        // Detach can be called whether or not the handlers are currently attached. The target
        // element still raises its own events afterwards; this object simply stops forwarding
        // them.
        var uiElement = Target;
        uiElement.ManipulationStarted           -= OnManipulationStarted;
        uiElement.ManipulationInertiaStarting   -= OnManipulationInertiaStarting;
        uiElement.ManipulationStarting          -= OnManipulationStarting;
        uiElement.ManipulationDelta             -= OnManipulationDelta;
        uiElement.ManipulationCompleted         -= OnManipulationCompleted;
    }

    #endregion

    #region 内部方法

    private bool CanRespond()
    {
        // The cast expects the attached property on the target to hold a bool.
        return (bool)Target.GetValue(DeviceInputSource.CanRespondProperty);
    }

    /// <summary>
    /// Only the unable-to-respond case is marked. Otherwise VirtualType keeps the default value it
    /// had when the wrapper was created.
    /// </summary>
    private void OnRaising(DeviceManipulationEventArgs e)
    {
        if (!CanRespond())
        {
            e.VirtualType = VirtualDeviceType.LostCapture;
        }
    }

    #endregion

    #region 事件处理器

    private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
    {
        // Each handler follows the same order: wrap the args, mark them, then raise. Marking must
        // happen before Invoke so subscribers see the final VirtualType. The original sender is
        // passed through unchanged. When nobody has subscribed, the wrapper is still built but
        // nothing is raised.
        var args = new DeviceManipulationCompletedEventArgs(e);
        OnRaising(args);
        ManipulationCompleted?.Invoke(sender, args);
    }

    private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
    {
        var args = new DeviceManipulationDeltaEventArgs(e);
        OnRaising(args);
        ManipulationDelta?.Invoke(sender, args);
    }

    private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
    {
        var args = new DeviceManipulationStartingEventArgs(e);
        OnRaising(args);
        ManipulationStarting?.Invoke(sender, args);
    }

    private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
    {
        var args = new DeviceManipulationInertiaStartingEventArgs(e);
        OnRaising(args);
        ManipulationInertiaStarting?.Invoke(sender, args);
    }

    private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
    {
        var args = new DeviceManipulationStartedEventArgs(e);
        OnRaising(args);
        ManipulationStarted?.Invoke(sender, args);
    }

    #endregion
}
