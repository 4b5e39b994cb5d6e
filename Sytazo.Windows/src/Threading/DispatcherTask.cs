using System.Threading;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading;

/// <summary>
/// 在创建它的线程的调度器上延迟执行一个动作。<see cref="Restart" /> 重新计时，因此连续重启只在最后一次之后执行一次。
/// </summary>
public class DispatcherTask
{
    private readonly Dispatcher _dispatcher;
    private readonly Action _action;
    private readonly TimeSpan _delay;
    private Timer? _timer;
    private int _version;

    /// <summary>
    /// 创建延迟 <paramref name="delayInMilliseconds" /> 毫秒后执行的任务，需调用 <see cref="Restart" /> 开始计时。
    /// </summary>
    public DispatcherTask(double delayInMilliseconds, Action action)
    {
        _action = action;
        _delay = TimeSpan.FromMilliseconds(Math.Max(0, delayInMilliseconds));
        _dispatcher = Dispatcher.CurrentDispatcher;
    }

    /// <summary>
    /// 创建没有延迟的任务。
    /// </summary>
    public DispatcherTask(Action action) : this(0, action)
    {
    }

    /// <summary>
    /// 获取任务是否已开始计时且尚未执行。
    /// </summary>
    public bool HasStarted { get; private set; }

    /// <summary>
    /// 停止计时；尚未执行的动作不再执行。
    /// </summary>
    public void Stop()
    {
        _version++;
        HasStarted = false;
        _timer?.Dispose();
        _timer = null;
    }

    /// <summary>
    /// 从现在起重新计时。
    /// </summary>
    public void Restart()
    {
        Stop();
        HasStarted = true;
        var version = _version;
        _timer = new Timer(_ => _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Run(version))),
            null, _delay, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// 在当前调度器上延迟执行动作一次。
    /// </summary>
    public static DispatcherTask Start(double delayInMilliseconds, Action action)
    {
        var task = new DispatcherTask(delayInMilliseconds, action);
        task.Restart();
        return task;
    }

    /// <summary>
    /// 在当前调度器上尽快执行动作一次（排在当前已排队的工作之后）。
    /// </summary>
    public static DispatcherTask Start(Action action) => Start(0, action);

    private void Run(int version)
    {
        // A Stop or Restart after the timer fired but before this ran makes this run stale.
        if (version != _version)
        {
            return;
        }

        Stop();
        _action();
    }
}
