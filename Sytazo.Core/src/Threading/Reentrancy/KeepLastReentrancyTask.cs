/*
 * Runs an async delegate at most once at a time. Calls arriving meanwhile share one pending
 * TaskCompletionSource and overwrite its parameter. InvokeAsync records each call under the lock
 * and starts RunAsync only when nothing is running. RunAsync keeps taking and clearing the pending
 * source until none is left.
 */
using System;
using System.Threading.Tasks;

namespace Sytazo.Threading.Reentrancy
{
    /// <summary>
    /// 防重入的任务：执行期间到来的调用只保留最后一次的参数，当前执行结束后再执行一次；
    /// 等待中的调用都得到这一次执行的结果。
    /// </summary>
    public class KeepLastReentrancyTask<TParameter, TReturn>
    {
        private readonly Func<TParameter, Task<TReturn>> _task;
        private readonly object _locker = new object();
        private TaskCompletionSource<TReturn> _pending;
        private TParameter _pendingParameter;
        private bool _isRunning;

        public KeepLastReentrancyTask(Func<TParameter, Task<TReturn>> task)
        {
            _task = task;
        }

        public Task<TReturn> InvokeAsync(TParameter parameter)
        {
            Task<TReturn> result;
            lock (_locker)
            {
                _pendingParameter = parameter;
                // Calls B and C made during a run get the same task, and both receive the result
                // of one run with C's parameter.
                _pending ??= new TaskCompletionSource<TReturn>();
                result = _pending.Task;
                if (_isRunning) return result;
                _isRunning = true;
            }

            _ = RunAsync();
            return result;
        }

        private async Task RunAsync()
        {
            while (true)
            {
                TaskCompletionSource<TReturn> source;
                TParameter parameter;
                lock (_locker)
                {
                    source = _pending;
                    // _isRunning is cleared under the same lock as this check, so the next
                    // InvokeAsync starts a fresh loop.
                    if (source == null)
                    {
                        _isRunning = false;
                        return;
                    }

                    parameter = _pendingParameter;
                    _pending = null;
                }

                try
                {
                    source.SetResult(await _task(parameter));
                }
                catch (Exception ex)
                {
                    source.SetException(ex);
                }
            }
        }
    }
}
