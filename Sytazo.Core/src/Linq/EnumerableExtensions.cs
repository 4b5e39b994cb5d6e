/*
 * Holds two static classes of LINQ-style helpers. The one in namespace Linq tests overlap,
 * containment and uniqueness on sequences and yields rows or columns of two-dimensional arrays.
 * The one in Sytazo.Linq filters non-generic IEnumerable by type, runs actions over items either
 * synchronously or awaited one at a time, and finds item positions from the front or the back.
 * Most methods stand alone; the obsolete SingleOrDefaultWithoutException overloads forward to
 * OneOrDefault, and the List overload of AnyIntersect hands larger inputs to the Intersect-based
 * overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Linq
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns true only when the sequence is non-empty and every item passes, stopping at the
        /// first failure; unlike Enumerable.All an empty source gives false. With an even test,
        /// {2,4} gives true, {} gives false and {2,3,4} returns false at 3.
        /// </summary>
        public static bool AllAny<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            var hasOneAtLeast = false;
            foreach (var item in source)
                if (predicate(item))
                {
                    hasOneAtLeast = true;
                }
                else
                {
                    return false;
                }

            return hasOneAtLeast;
        }

        /// <summary>
        ///     说明：执行效率低
        ///     判断两个列表是否有交集
        ///     由于需要多次调用<see cref="List{T}.Contains" />, 如果列表超过10项目 认为可以显著提升效率
        ///     在两个清单数量都不多的情况下 可以考虑IEnumerable的拓展方法，更加简便
        ///     数量为10项目的由来：
        ///     https://stackoverflow.com/questions/7556419/is-linqs-intersect-method-more-efficient-than-nested-loops
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool AnyIntersect<T>(this List<T> a, List<T> b)
        {
            // Null or empty lists short-circuit to false before Count is read.
            if (a == null || b == null || !a.Any() || !b.Any())
                return false;
            // When both lists hold at most 10 items, a nested scan through List.Contains makes at
            // most 10 × 10 = 100 equality checks without building a set.
            if (a.Count <= 10 && b.Count <= 10)
                return a.Any(b.Contains);
            // The casts select the IEnumerable overload instead of recursing into this one; the
            // larger list is passed first, which does not change the result.
            return a.Count < b.Count ? ((IEnumerable<T>)b).AnyIntersect(a) : ((IEnumerable<T>)a).AnyIntersect(b);
        }

        /// <summary>
        /// Any stops at the first common item that Intersect yields; neither argument is
        /// null-checked here, and Intersect throws ArgumentNullException for a null one.
        /// </summary>
        public static bool AnyIntersect<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            return a.Intersect(b).Any();
        }

        /// <summary>
        /// Compares counts and how often each item occurs in both, so duplicates are counted:
        /// {1,1,2} and {1,2,2} are reported different.
        /// </summary>
        public static bool SequenceEqualIgnoringOrder<T>(this ICollection<T> item1, ICollection<T> item2)
        {
            if (item1 == null)
                throw new ArgumentNullException(nameof(item1));
            if (item2 == null)
                throw new ArgumentNullException(nameof(item2));
            var lookup2 = item2.ToLookup(x => x);
            // The count test runs first, so {1,2} against {1,2,3} fails without grouping item1;
            // otherwise each key must occur equally often on both sides, a key missing from item2
            // looking up as an empty group. {1,2,2} against {2,1,2} gives 1→1 and 2→2 on both
            // sides, so true.
            return item1.Count == item2.Count && item1.ToLookup(x => x).All(g => g.Count() == lookup2[g.Key].Count());
        }

        public static bool SequenceContains<T>(this ICollection<T> item1, ICollection<T> item2)
        {
            if (item1 == null)
                throw new ArgumentNullException(nameof(item1));
            if (item2 == null)
                throw new ArgumentNullException(nameof(item2));
            // item1 must be strictly larger and hold every item of item2, so two equal collections
            // give false; duplicates in item2 are not counted, e.g. {1,2,3} against {1,1} gives
            // true, and an empty item2 gives true for any non-empty item1.
            return item1.Count > item2.Count && item2.All(item1.Contains);
        }

        public static T OneOrDefault<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // An IList is decided from Count alone without enumerating.
            var list = source as IList<T>;
            if (list != null)
            {
                if (list.Count == 1)
                    return list[0];
                return default;
            }

            // Other sequences are read at most two items deep, so an infinite sequence still
            // returns. {7} gives 7 and {7,8} gives default; for int, {0}, {} and {0,1} all give 0
            // and cannot be told apart.
            using (var e = source.GetEnumerator())
            {
                if (e.MoveNext())
                {
                    T result = e.Current;
                    return !e.MoveNext() ? result : default;
                }
            }

            return default;
        }

        public static TSource OneOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (predicate == null)
                throw new ArgumentNullException(nameof(predicate));
            // Where filters lazily, so enumeration stops at the second match; {1,2,3,4} gives
            // default with x > 2 and 4 with x > 3.
            using (var enumerator = source.Where(predicate).GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (!enumerator.MoveNext())
                        return current;
                }
            }

            return default;
        }

        /// <summary>
        ///     弃用<see cref="Enumerable.SingleOrDefault{TSource}(System.Collections.Generic.IEnumerable{TSource})" />方法。
        ///     使用命名更优雅的 <see cref="OneOrDefault{TSource}(System.Collections.Generic.IEnumerable{TSource})" />。
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        [Obsolete("建议使用命名更优雅的 OneOrDefault。" +
                  "这个命名很长的方法的存在，只是为了通过代码提示告诉你 SingleOrDefault 可能甩异常，从而避免你忘了处理。")]
        public static TSource SingleOrDefaultWithoutException<TSource>(this IEnumerable<TSource> source)
        {
            return OneOrDefault(source);
        }

        /// <summary>
        ///     弃用<see cref="Enumerable.SingleOrDefault{TSource}(System.Collections.Generic.IEnumerable{TSource})" />方法。
        ///     使用命名更优雅的 <see cref="OneOrDefault{TSource}(System.Collections.Generic.IEnumerable{TSource})" />。
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        [Obsolete("建议使用命名更优雅的 OneOrDefault。" +
                  "这个命名很长的方法的存在，只是为了通过代码提示告诉你 SingleOrDefault 可能甩异常，从而避免你忘了处理。")]
        public static TSource SingleOrDefaultWithoutException<TSource>(this IEnumerable<TSource> source,
            Func<TSource, bool> predicate)
        {
            return OneOrDefault(source, predicate);
        }

        public static IEnumerable<T> SliceRow<T>(this T[,] array, int row)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            // The bound test compares row with the highest offset from the lower bound, so on a
            // 3×4 zero-based array row 2 passes and row 3 throws; as this is an iterator, the null
            // and range checks run only when enumeration starts, not at the call.
            if (array.GetUpperBound(0) - array.GetLowerBound(0) < row)
                throw new ArgumentOutOfRangeException(nameof(array), "row的值比数组长度大");
            // Walks the second dimension from its lower to its upper bound, so a 3×4 array yields
            // 4 items in column order.
            for (var i = array.GetLowerBound(1); i <= array.GetUpperBound(1); i++) yield return array[row, i];
        }

        public static IEnumerable<T> SliceColumn<T>(this T[,] array, int column)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            // Mirrors SliceRow on the first dimension: a 3×4 zero-based array accepts columns 0 to
            // 3 and yields 3 items per column.
            if (array.GetUpperBound(1) - array.GetLowerBound(1) < column)
                throw new ArgumentOutOfRangeException(nameof(array), "column的值比数组长度大");
            for (var i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++) yield return array[i, column];
        }
    }
}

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
                // The is test skips null items and items of other types, so {"a", 1, 2} with T =
                // int gives 1; with no match the result is default(T), which is 0 for a value
                // type.
                if (item is T)
                {
                    return (T)item;
                }
            }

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
            foreach (object item in enumerable)
            {
                // Scans the whole sequence and keeps the last match, so {"a", 1, "b", 2} with T =
                // int gives 2.
                if (item is T)
                {
                    result = (T)item;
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
            // Each task is awaited before the next item is taken, so the actions run one after
            // another, never overlapping; the first faulted task ends the loop and its exception
            // surfaces from the returned task.
            foreach (T item in source)
            {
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
                // The post-increment passes the current count, so the first item receives 0.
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
            // Starting at -1 and incrementing before each test yields zero-based positions;
            // {5,6,7} with x == 6 returns 1.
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

            // A source that is not an ICollection<T> is copied to an array so Count is known
            // before walking backwards.
            ICollection<T> collection = source as ICollection<T>;
            if (!(collection is ICollection<T>))
            {
                collection = source.ToArray<T>();
            }

            // index starts at Count and drops before each test, so the last item is checked first
            // as Count - 1; {5,6,5} with x == 5 returns 2. Enumerable.Reverse buffers every item
            // before yielding the first.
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

        /// <summary>
        /// 以相反的顺序枚举序列，不修改序列本身（不同于 <see cref="List{T}.Reverse()"/>）。
        /// </summary>
        public static IEnumerable<T> ReverseAsEnumerable<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Enumerable.Reverse yields from a copy and leaves the source unchanged; because this
            // method is not an iterator, the null check runs at the call.
            return source.Reverse();
        }
    }
}
