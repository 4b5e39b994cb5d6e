/*
 * Keeps Elements in two lists at once. A SortedList keyed by each element's Level drives
 * enumeration, indexing, Count, IndexOf and CopyTo in ascending Level order. A plain List keeps
 * insertion order and is exposed read-only through Origin. Adding and removing update both, while
 * Insert and the indexer setter throw NotSupportedException because position comes from Level. Two
 * elements with the same Level cannot both be added, since SortedList throws ArgumentException on
 * a duplicate key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// 指定某种标准的有序集合，因此无法插入指定序号或设置指定序号的元素
    /// </summary>
    internal class SortedElementCollection : IList<Element>
    {
        readonly SortedList<double, Element> _layerSortedElementList = new SortedList<double, Element>();
        //SortedList会进行设置插值的操作，万分不能存储重复键，想要引用传递所以需要List
        List<Element> elements = new List<Element>();



        #region 扩增的方法

        public void Add(Element item) {
            elements.Add(item);
            _layerSortedElementList.Add(item.Level, item);
        }

        /// <summary>
        /// The sorted entry is found by Level, so the result reports whether any element with that
        /// Level was present.
        /// </summary>
        public bool Remove(Element item)
        {
            elements.Remove(item);
            return _layerSortedElementList.Remove(item.Level);
        }

        public void Clear() {
            elements.Clear();
            _layerSortedElementList.Clear();
        }

        /// <summary>
        /// Searches the values one by one rather than by key.
        /// </summary>
        public bool Contains(Element item) {
            return _layerSortedElementList.ContainsValue(item);
        }

        public int Count {
            get { return _layerSortedElementList.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        void ICollection<Element>.CopyTo(Element[] array, int arrayIndex) {
            _layerSortedElementList.Select(pair => pair.Value).ToArray().CopyTo(array, arrayIndex);
        }

        public IEnumerator<Element> GetEnumerator() {
            return _layerSortedElementList.Select(x => x.Value).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public int IndexOf(Element item) {
            return _layerSortedElementList.FirstIndexOf(pair => Equals(pair.Value, item));
        }

        public void Insert(int index, Element item) {
            throw new NotSupportedException("有序集合无法在指定序号处插入元素。");
        }

        /// <summary>
        /// The index counts in Level order, not in Origin's order; ElementAt walks the sorted pairs
        /// up to it.
        /// </summary>
        public void RemoveAt(int index) {
            //这里主要是针对图形的删除而写的
            var removeItem = _layerSortedElementList.ElementAt(index).Value;
            _layerSortedElementList.Remove(removeItem.Level);
            elements.Remove(removeItem);
        }

        /// <summary>
        /// 因为考虑到需要引用方式传递图形，所以需要单独处理
        /// </summary>
        public ReadOnlyCollection<Element> Origin {
            // Created once and reused. It wraps the list without copying, so later adds and
            // removes show through the same instance.
            get {
                if (_elementCollection == null) {
                    _elementCollection = new ReadOnlyCollection<Element>(elements);
                }
                return _elementCollection;
            }

        }
        /// <summary>
        /// Origin 的缓存
        /// </summary>
        ReadOnlyCollection<Element> _elementCollection;

        Element IList<Element>.this[int index] {
            get { return _layerSortedElementList.ElementAt(index).Value; }
            set { throw new NotSupportedException("有序集合无法设置指定序号处的元素。"); }
        }

        #endregion

        #region

        internal void AddRange(IEnumerable<Element> collection) {
            foreach (var element in collection) {
                _layerSortedElementList.Add(element.Level, element);
                elements.Add(element);
            }
        }

        /// <summary>
        /// 移除全部元素。
        /// </summary>
        /// <param name="match">移除的条件匹配规则。</param>
        /// <returns>移除的元素数量。</returns>
        internal int RemoveAll(Predicate<Element> match) {
            // Keys to drop are gathered into an array before any removal, since changing the
            // SortedList while the Where query still enumerates it would throw.
            var removeIndexs =
                _layerSortedElementList.Where(pair => match(pair.Value))
                    .Select(pair => pair.Key)
                    .ToArray();
            removeIndexs.ForEach(key => _layerSortedElementList.Remove(key));
            elements.RemoveAll(match);
            // The count comes from the sorted side; the list drops the same matches through
            // List.RemoveAll.
            return removeIndexs.Length;
        }

        #endregion
    }
}
