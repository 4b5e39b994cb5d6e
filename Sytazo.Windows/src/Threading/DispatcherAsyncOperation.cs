/*
 * One-shot completion signal; the result is reported through the delegate that `Create` returns.
 * `GetResult` blocks on a `ManualResetEventSlim` when the thread has no dispatcher. When it has
 * one, `GetResult` pushes a nested `DispatcherFrame` instead, so messages keep running. `Report`
 * records the first result under a lock, sets the event and, if a frame is being pushed, tells it
 * to exit.
 */
using System.Threading;
using System.Windows.Threading;

namespace Sytazo.Windows.Threading;

/// <summary>
/// 表示一个由回调报告结果的操作。在调度器线程上等待结果时仍处理消息，因此报告者可以是同一线程上的事件。
/// </summary>
public sealed class DispatcherAsyncOperation
{
    private readonly ManualResetEventSlim _completed = new(false);
    private Exception? _exception;
    private DispatcherFrame? _frame;

    private DispatcherAsyncOperation()
    {
    }

    /// <summary>
    /// 创建操作，并通过 <paramref name="reportResult" /> 给出报告结果的方法：传 null 表示成功，传异常表示失败。只有第一次报告有效。
    /// </summary>
    public static DispatcherAsyncOperation Create(out Action<Exception?> reportResult)
    {
        var operation = new DispatcherAsyncOperation();
        reportResult = operation.Report;
        return operation;
    }

    /// <summary>
    /// 获取是否已报告结果。
    /// </summary>
    public bool IsCompleted => _completed.IsSet;

    /// <summary>
    /// 等待结果；失败时抛出报告的异常。
    /// </summary>
    public void GetResult()
    {
        if (!_completed.IsSet)
        {
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher is null)
            {
                _completed.Wait();
            }
            else
            {
                // The frame is published before the second check. A report that lands before the
                // assignment is caught by the check; a report that lands after it finds `_frame`
                // and ends the loop.
                _frame = new DispatcherFrame();
                if (!_completed.IsSet)
                {
                    Dispatcher.PushFrame(_frame);
                }
            }
        }

        if (_exception is not null)
        {
            // Rethrows the reported exception object itself on the waiting thread.
            throw _exception;
        }
    }

    private void Report(Exception? exception)
    {
        // The event object serves as the lock, so only the first report is recorded and later ones
        // return.
        lock (_completed)
        {
            if (_completed.IsSet)
            {
                return;
            }

            _exception = exception;
            _completed.Set();
        }

        if (_frame is { } frame)
        {
            // `Continue = false` is posted at `Send` priority to the frame's dispatcher, so the
            // nested loop exits promptly whatever thread reported.
            frame.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => frame.Continue = false));
        }
    }
}
