/*
 * A queue that trims itself: Enqueue adds the item, then drops the oldest items until Count is at
 * most MaxCount.
 */
using System.Collections.Generic;

namespace Sytazo
{
    /// <summary>
    /// 最多保留 <see cref="MaxCount"/> 个元素的队列：超出时丢弃最早入队的元素。
    /// </summary>
    public class FixedQueue<T> : Queue<T>
    {
        public FixedQueue(int maxCount) : base(maxCount)
        {
            MaxCount = maxCount;
        }

        public int MaxCount { get; }

        /// <summary>
        /// Hidden, not overridden, so Enqueue through a Queue&lt;T&gt; reference skips the trim.
        /// </summary>
        public new void Enqueue(T item)
        {
            base.Enqueue(item);
            while (Count > MaxCount)
            {
                Dequeue();
            }
        }
    }
}
