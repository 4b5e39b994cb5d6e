/*
 * Coalesces repeated requests into one queued run of the action on the dispatcher of the thread
 * that constructed the instance. `_isRequired` is read and written without locking.
 */
using System.Windows.Threading;

namespace Sytazo.Windows.Threading;

/// <summary>
/// 合并执行请求：多次调用 <see cref="Require" /> 只在调度器空出时执行一次动作。动作开始执行后的请求会再排一次。
/// </summary>
public class DispatcherRequiring
{
    private readonly Action _action;
    private readonly DispatcherPriority _priority;
    private readonly Dispatcher _dispatcher;
    private bool _isRequired;

    public DispatcherRequiring(Action action, DispatcherPriority priority)
    {
        _action = action;
        _priority = priority;
        // The dispatcher is captured from the constructing thread, so every run happens on that
        // thread.
        _dispatcher = Dispatcher.CurrentDispatcher;
    }

    public DispatcherRequiring(Action action) : this(action, DispatcherPriority.Normal)
    {
    }

    /// <summary>
    /// 请求执行动作；已有未执行的请求时什么也不做。
    /// </summary>
    public void Require()
    {
        if (_isRequired)
        {
            return;
        }

        _isRequired = true;
        _dispatcher.BeginInvoke(_priority, new Action(() =>
        {
            // The flag is cleared before the action runs. Three `Require` calls before dispatch
            // give one run, but a `Require` made inside the action queues another.
            _isRequired = false;
            _action();
        }));
    }
}
