/*
 * A last-in-first-out stack kept in a linked list, where the first node is the bottom and the last
 * node is the top. Push appends at the end. Once the count passes twice LimitedCount, Push
 * discards the oldest items from the front. Peek and Pop read the last node.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sytazo.Documents
{
    /// <summary>
    /// 存储上限的栈
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LimitedStack<T> : IEnumerable<T>, ICollection, IReadOnlyCollection<T>
    {
        private readonly LinkedList<T> _linkedList = new LinkedList<T>();

        /// <inheritdoc />
        public void Clear()
        {
            _linkedList.Clear();
        }

        /// <inheritdoc />
        public T Peek()
        {
            if (_linkedList.Count == 0)
            {
                throw new InvalidOperationException("栈为空，不能查看值");
            }

            return _linkedList.Last.Value;
        }

        /// <inheritdoc />
        public T Pop()
        {
            if (_linkedList.Count == 0)
            {
                throw new InvalidOperationException("栈为空，不能弹出值");
            }

            var result = _linkedList.Last.Value;
            _linkedList.RemoveLast();
            return result;
        }

        /// <inheritdoc />
        public void Push(T item)
        {
            // Null items are rejected; when T is a non-nullable value type this comparison is
            // always false, so nothing is rejected.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _linkedList.AddLast(item);
            // Trimming happens in batches: with LimitedCount 3, up to six items are kept, and the
            // seventh push removes the four oldest, leaving three.
            if (Count > LimitedCount * 2u)
            {
                while (Count > LimitedCount)
                {
                    _linkedList.RemoveFirst();
                }
            }
        }

        /// <inheritdoc />
        public bool Contains(T item)
        {
            // Uses the list's own search, which compares items with the default equality comparer
            // for T.
            return _linkedList.Contains(item);
        }

        /// <summary>
        /// 元素的数量
        /// </summary>
        public int Count => _linkedList.Count;

        /// <summary>
        /// Gets a value indicating whether access to the
        ///     System.Collections.ICollection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized => ((ICollection)_linkedList).IsSynchronized;

        /// <summary>
        /// Gets or sets SyncRoot object.
        /// </summary>
        public object SyncRoot => ((ICollection)_linkedList).SyncRoot;

        /// <summary>
        /// 栈保持的元素上界
        /// </summary>
        public uint LimitedCount { get; set; } = uint.MaxValue;

        /// <inheritdoc />
        public void CopyTo(Array array, int index)
        {
            ((ICollection)_linkedList).CopyTo(array, index);
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates from the bottom (oldest) to the top (newest), which is the reverse of the
            // order Pop returns items.
            return _linkedList.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _linkedList.GetEnumerator();
        }
    }
}
