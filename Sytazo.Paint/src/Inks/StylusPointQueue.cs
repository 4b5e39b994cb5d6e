/*
 * Stores points in a ring. Queue index i is array slot (_head + i) % length, so Dequeue only
 * advances _head and moves nothing. When the array is full, Enqueue copies the points in queue
 * order into an array twice as large and resets _head to 0.
 */
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔尖缓存点用的环形队列，容量不足时自动扩大。序号 0 是队头（最早入队的点）
    /// </summary>
    public class StylusPointQueue
    {
        private StylusPoint[] _items;
        private int _head;

        public StylusPointQueue(int capacity)
        {
            // A capacity of at least 1 keeps doubling from staying at 0 and keeps the modulo from
            // dividing by zero.
            _items = new StylusPoint[Math.Max(capacity, 1)];
        }

        public int Count { get; private set; }

        public StylusPoint this[int index]
        {
            get => _items[ToArrayIndex(index)];
            set => _items[ToArrayIndex(index)] = value;
        }

        public void Enqueue(StylusPoint stylusPoint)
        {
            if (Count == _items.Length)
            {
                // Example: capacity 4, full, with _head 2. Slots 2, 3, 0 and 1 are copied to slots
                // 0 through 3 of the new 8-slot array.
                var items = new StylusPoint[_items.Length * 2];
                for (int i = 0; i < Count; i++)
                {
                    items[i] = this[i];
                }

                _items = items;
                _head = 0;
            }

            // Example: _head 3, Count 2, length 4. The new point goes into slot 1.
            _items[(_head + Count) % _items.Length] = stylusPoint;
            Count++;
        }

        public StylusPoint Dequeue()
        {
            if (Count == 0)
            {
                throw new InvalidOperationException("队列为空");
            }

            StylusPoint stylusPoint = _items[_head];
            _head = (_head + 1) % _items.Length;
            Count--;
            return stylusPoint;
        }

        /// <summary>
        /// 清空给定的集合，再按队列顺序放入所有点
        /// </summary>
        public void CopyToStylusPointCollection(StylusPointCollection stylusPointCollection)
        {
            stylusPointCollection.Clear();
            for (int i = 0; i < Count; i++)
            {
                stylusPointCollection.Add(this[i]);
            }
        }

        private int ToArrayIndex(int index)
        {
            // Checking against Count instead of the array length makes slots that are no longer in
            // the queue unreachable.
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return (_head + index) % _items.Length;
        }
    }
}
