/*
 * A first-in-first-out queue whose consumers can await items: a ConcurrentQueue holds the items
 * and a semaphore counts them.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Threading
{
    /// <summary>
    /// 可异步等待出队的先进先出队列。
    /// </summary>
    public class AsyncQueue<T>
    {
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private readonly SemaphoreSlim _count = new SemaphoreSlim(0);

        public void Enqueue(T item)
        {
            // The item is added before Release, so a waiter woken by the release finds it ready
            // for TryDequeue.
            _queue.Enqueue(item);
            _count.Release();
        }

        /// <summary>
        /// 取出最早入队的元素；队列为空时等到有元素入队。
        /// </summary>
        public async Task<T> DequeueAsync()
        {
            await _count.WaitAsync().ConfigureAwait(false);
            _queue.TryDequeue(out var item);
            return item;
        }
    }
}
