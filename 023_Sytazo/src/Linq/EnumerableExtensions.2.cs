using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Sytazo.Linq
{
    /// <summary>
    /// 针对 System.Linq.Enumerable 的扩展类
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// 此方法比 System.Linq.Enumerable，拥有更宽的使用范畴：IEnumerable,
        /// 但是 System.Linq.Enumerable.FirsrOrDefault（IEnumerable）需要满足
        /// System.Collections.Generic.IEnumerable &lt; TSource &gt; 接口。<para></para>
        /// 假如 IEnumerable 里面的元素类型不是 T 时，返回 null
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }

            foreach (object item in enumerable)
            {
                // Null items and items of other types are skipped, because "is T" is false for
                // null.
                if (item is T)
                {
                    var result = (T)item;
                    return result;
                }
            }

            // With no match the result is default(T): null for reference types, the zero value for
            // value types.
            return default(T);
        }

        /// <summary>
        /// 此方法比 System.Linq.Enumerable，拥有更宽的使用范畴：IEnumerable,
        /// 但是 System.Linq.Enumerable.LastOrDefault（IEnumerable）需要满足
        /// System.Collections.Generic.IEnumerable &lt; TSource &gt; 接口。<para></para>
        /// 假如 IEnumerable 里面的元素类型不是 T 时，返回 null
        /// </summary>
        public static T LastOrDefault<T>(this IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }
            T result = default(T);
            // The whole sequence is always enumerated, so the latest match is the one kept.
            foreach (object item in enumerable)
            {
                if (item is T)
                {
                    var current = (T)item;
                    result = current;
                }
            }

            return result;
        }

        /// <summary>
        /// 为 System.Linq.IEnumerable &lt;T &gt; 添加的新的扩展方法
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            foreach (T item in source)
            {
                action.Invoke(item);
            }
        }

        /// <summary>
		/// 为 System.Linq.IEnumerable &lt;T &gt; 添加的新的扩展方法
		/// </summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            foreach (T item in source)
            {
                // Items run one at a time, and the next action starts only after the previous task
                // completes. A faulted task stops the loop and its exception propagates.
                await action.Invoke(item);
            }
        }

        /// <summary>
        /// 为 System.Linq.IEnumerable &lt;T &gt; 添加的新的扩展方法
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var i = 0;
            foreach (T item in source)
            {
                // The index is zero-based and counts every item.
                action.Invoke(item, i++);
            }
        }

        /// <summary>
		/// 为 System.Linq.IEnumerable &lt;T &gt; 添加的新的扩展方法
		/// </summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, int, Task> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            int itemIndex = 0;
            foreach (T item in source)
            {
                await action.Invoke(item, itemIndex++);
            }
        }

        /// <summary>
        /// 在实现了IEnumerable&lt;T&gt;接口的集合中查找某元素的索引值(从0开始)，如果不存在则返回-1
        /// </summary>
        public static int FirstIndexOf<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }
            // Starts at -1 so that the first item gets index 0.
            var index = -1;
            foreach (T item in source)
            {
                index++;
                if (predicate.Invoke(item))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// 在实现了IEnumerable&lt;T&gt;接口的集合中查找最后某元素的索引值(从0开始)，如果不存在则返回-1
        /// </summary>
        public static int LastIndexOf<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            // An ICollection<T> is used as is for its Count. Any other sequence is copied once to
            // an array, so it is enumerated only once.
            ICollection<T> collection = source as ICollection<T>;
            if (!(collection is ICollection<T>))
            {
                collection = source.ToArray<T>();
            }

            // Index starts at Count and is decremented before each test. With 3 items where only
            // the last matches, the result is 2.
            int index = collection.Count;
            foreach (T item in collection.Reverse())
            {
                index--;
                if (predicate.Invoke(item))
                {
                    return index;
                }
            }
            return -1;
        }
    }
}
