/*
 * Keeps a list of alignment data in which each new item is first offered to the existing entries
 * and is stored only when none absorbs it. Every merge uses one shared threshold. The class also
 * serves as an ICollection whose Add merges the same way, while Remove and Contains throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public sealed class AlignmentDataCollection :ICollection<AlignmentData>
    {
        /// <summary>
        /// 3/8 is 0.375, the tolerance passed to every entry's Merge.
        /// </summary>
        private static readonly double threshold = 3.0 / 8.0;

        private readonly List<AlignmentData> list;

        public static double Threshold => threshold;

        public AlignmentDataCollection()
        {
            list = new List<AlignmentData>();
        }

        internal AlignmentDataCollection([NotNull] IEnumerable<AlignmentData> collection)
        {
            // Entries are copied as given, without being merged against each other.
            list = new List<AlignmentData>(collection);
        }

        /// <summary>
        /// 将指定的对齐数据与当前集合内的数据进行合并。合并后存储的是复合数据且自动去除已对齐的数据。
        /// </summary>
        public void Merge([NotNull] AlignmentData item, bool deleteWhenMergeFailed = false)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            var merged = false;
            // Existing entries are tried in list order, and the first one that accepts the item
            // ends the search; the absorbing entry keeps the merged data.
            foreach (AlignmentData data in list)
            {
                merged = data.Merge(item, Threshold);
                if (merged) break;
            }

            // On an empty list nothing is tried, so the item is added unless deleteWhenMergeFailed
            // is set.
            if (!merged && !deleteWhenMergeFailed)
                list.Add(item);
        }

        public void Merge(IEnumerable<AlignmentData> items)
        {
            foreach (AlignmentData item in items)
            {
                // Uses the default flag, so every item that no entry absorbs is added.
                Merge(item);
            }
        }

        public void Clear() => list.Clear();

        /// <summary>
        /// 获取当前集合中对齐数据的数量。
        /// </summary>
        public int Count => list.Count;

        #region ICollection<AlignmentData> 接口实现

        void ICollection<AlignmentData>.Add(AlignmentData item) => Merge(item);

        bool ICollection<AlignmentData>.Remove(AlignmentData item) => throw new NotSupportedException();

        bool ICollection<AlignmentData>.Contains(AlignmentData item) => throw new NotSupportedException();

        void ICollection<AlignmentData>.CopyTo(AlignmentData[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);

        bool ICollection<AlignmentData>.IsReadOnly => false;

        #endregion

        #region IEnumerable<AlignmentData>, IEnumerable 接口实现

        IEnumerator<AlignmentData> IEnumerable<AlignmentData>.GetEnumerator() => list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

        #endregion
    }
}
