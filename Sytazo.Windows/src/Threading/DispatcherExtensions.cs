/*
 * Lets code write `await dispatcher.ResumeForegroundAsync()` to hop onto a dispatcher's thread.
 * `IsCompleted` is true on that thread, so the await continues synchronously. Otherwise
 * `OnCompleted` queues the continuation at `Normal` priority.
 */
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading;

/// <summary>
/// 调度器的扩展方法。
/// </summary>
public static class DispatcherExtensions
{
    /// <summary>
    /// 返回一个可等待对象，等待它后的代码在该调度器的线程上继续；已在该线程上时直接继续。
    /// </summary>
    public static DispatcherSwitcher ResumeForegroundAsync(this Dispatcher dispatcher) => new(dispatcher);
}

/// <summary>
/// 切换到调度器线程的可等待对象。
/// </summary>
public readonly struct DispatcherSwitcher : INotifyCompletion
{
    private readonly Dispatcher _dispatcher;

    public DispatcherSwitcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

    /// <summary>
    /// The struct serves as its own awaiter, and it has no result or exception to deliver.
    /// </summary>
    public DispatcherSwitcher GetAwaiter() => this;

    public bool IsCompleted => _dispatcher.CheckAccess();

    public void OnCompleted(Action continuation) => _dispatcher.BeginInvoke(DispatcherPriority.Normal, continuation);

    public void GetResult()
    {
    }
}
