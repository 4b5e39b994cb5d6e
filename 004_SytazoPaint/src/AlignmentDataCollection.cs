/*
 * Keeps a list of alignment data in which each incoming item is first offered to the stored items
 * for merging, and is stored itself only when none of them accepts it. Every adding path,
 * including the ICollection Add, goes through Merge, so Count reports the merged results rather
 * than how many items were passed in. Remove and Contains are not supported.
 */
using System;
using System.Collections.Generic;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public sealed class AlignmentDataCollection : ICollection<AlignmentData>
    {
        public AlignmentDataCollection()
        {
            _data = new List<AlignmentData>();
        }

        internal AlignmentDataCollection(IEnumerable<AlignmentData> collection)
        {
            _data = new List<AlignmentData>(collection);
        }

        /// <summary>
        /// Distance limit handed to each stored element's Merge; two data closer than this may
        /// combine.
        /// </summary>
        internal static double Threshold { get; } = 0.375;

        public void Merge([NotNull] AlignmentData item, bool deleteWhenMergeFailed = false)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            // The scan stops at the first stored element that absorbs the item, so the order of
            // _data decides which element grows; later elements are not asked.
            var merged = false;
            foreach (var element in _data)
            {
                merged = element.Merge(item, Threshold);
                if (merged)
                {
                    break;
                }
            }
            // With deleteWhenMergeFailed set, an item that no element can absorb is dropped
            // instead of being appended.
            if (!merged && !deleteWhenMergeFailed)
            {
                _data.Add(item);
            }
        }

        public void Merge(IEnumerable<AlignmentData> items)
        {
            foreach (var item in items)
            {
                // Each item uses the default flag, so items that cannot be merged are appended.
                Merge(item);
            }
        }

        public void Clear()
        {
            _data.Clear();
        }

        public int Count => _data.Count;

        #region Implement of ICollection`1<AlignmentData>

        /// <summary>
        /// Adding through the interface merges, so Count may stay the same after Add.
        /// </summary>
        void ICollection<AlignmentData>.Add(AlignmentData item)
        {
            Merge(item);
        }

        bool ICollection<AlignmentData>.Remove(AlignmentData item)
        {
            // ReSharper disable once ThrowFunction
            throw new NotSupportedException();
        }

        bool ICollection<AlignmentData>.Contains(AlignmentData item)
        {
            // ReSharper disable once ThrowFunction
            throw new NotSupportedException();
        }

        void ICollection<AlignmentData>.CopyTo(AlignmentData[] array, int arrayIndex)
        {
            _data.CopyTo(array, arrayIndex);
        }

        bool ICollection<AlignmentData>.IsReadOnly => false;

        #endregion

        #region Implement of IEnumerable`1<AlignmentData>

        IEnumerator<AlignmentData> IEnumerable<AlignmentData>.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        #endregion

        #region Implement of IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        #endregion

        #region 属性和变量

        private readonly List<AlignmentData> _data;

        #endregion
    }
}
