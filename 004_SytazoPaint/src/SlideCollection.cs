/*
 * Keeps a Board's ordered slides and reports every change through CollectionChanged and
 * PropertyChanged. Each add path gives the slide the board's SlideSize and calls onAdded before
 * storing it. Each removal path calls onRemoved and clears the slide's local Width and Height.
 * Batch inserts and index-based deletes raise SlideCollectionChangedEventArgs, whose ChangeIndex
 * lists the positions; Sort reports a reorder as a Replace and Move(Slide, ...) as a Move. The
 * explicit IList and ICollection mutators and the indexer setter throw NotImplementedException, so
 * changes go through the internal methods or the public Move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示 <see cref="Slide"/> 的集合，该类型能够通知集合发生了更改。
    /// </summary>
    public sealed class SlideCollection: IList<Slide>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// 保存所有的 <see cref="Slide"/> 对象。
        /// </summary>
        private readonly List<Slide> _items;

        /// <summary>
        /// 当前集合中的 <see cref="Slide"/> 对象将会注册到从属的 <see cref="Board"/> 上。
        /// </summary>
        private readonly Board _board;

        /// <summary>
        /// 当添加 <see cref="Slide"/> 时触发。
        /// </summary>
        private readonly Action<Slide> _onAdded;

        /// <summary>
        /// 当移除 <see cref="Slide"/> 时触发。
        /// </summary>
        private readonly Action<Slide> _onRemoved;

        /// <summary>
        /// onAdded and onRemoved run for each slide that enters or leaves. The board supplies
        /// SlideSize and the current-slide lookup for CurrentIndex.
        /// </summary>
        internal SlideCollection(Board board, Action<Slide> onAdded, Action<Slide> onRemoved)
        {
            _board = board;
            _items = new List<Slide>();
            _onAdded = onAdded;
            _onRemoved = onRemoved;
        }

        #region 操作方法。

        #region 批量操作（全部使用该类型已有的操作实现）。

        /// <summary>
        /// 从当前集合中清除现有所有的 <see cref="Slide"/> 对象，并添加指定的元素列表。
        /// </summary>
        /// <param name="slides">待添加的元素列表。</param>
        internal void Reset(IEnumerable<Slide> slides)
        {
            // Removes the current slides without events, but still calls onRemoved and clears
            // their sizes. Listeners therefore see only the single Reset raised at the end.
            Delete(_items, raiseEvent: false);
            foreach (Slide item in slides)
            {
                item.Width = _board.SlideSize.Width;
                item.Height = _board.SlideSize.Height;
                _onAdded(item);
                _items.Add(item);
            }
            OnPropertyChanged(nameof(Count));
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 在当前集合的末尾插入指定的集合。
        /// </summary>
        /// <param name="slides">待插入的集合。</param>
        internal void AddRange(IEnumerable<Slide> slides)
        {
            // Materializes the sequence so its count can produce the end positions.
            Insert(slides.ToList());
        }
        #endregion

        #region 添加。

        /// <summary>
        /// 在末尾处添加指定的 <see cref="Slide"/> 对象。
        /// </summary>
        /// <param name="slide">待添加的 <see cref="Slide"/> 对象。</param>
        internal void Insert(Slide slide)
        {
            // An index equal to the current count means append.
            InsertAt(new List<Slide> { slide }, new List<int> { _items.Count });
        }

        internal void Insert(List<Slide> slides)
        {
            List<int> indexs = new List<int>();
            for (int i = 0; i < slides.Count; i++)
            {
                // Positions continue from the current end. With 3 slides and 2 new ones, the
                // indexes are 3 and 4.
                indexs.Add(_items.Count + i);
            }
            InsertAt(slides, indexs);
        }

        /// <summary>
        /// 在指定位置插入 <see cref="Slide"/> 对象。
        /// </summary>
        /// <param name="slide">待插入的 <see cref="Slide"/> 对象。</param>
        /// <param name="index">插入位置。</param>
        internal void InsertAt(Slide slide, int index)
        {
            InsertAt(new List<Slide> { slide }, new List<int> { index });
        }

        internal void InsertAt(IList<Slide> slides, IList<int> indexs)
        {
            // Each slide needs exactly one target index.
            if (slides.Count != indexs.Count)
            {
                throw new InvalidOperationException("插入的集合数与位置数不一致");
            }
            List<Tuple<Slide, int>> list =
                slides.Select((t, index) => new Tuple<Slide, int>(t, indexs[index])).ToList();
            // Inserting in ascending index order makes each index a position in the final list.
            // For example, A at 0 and B at 2 into [X, Y] gives [A, X, B, Y], whatever order they
            // were passed in. List.Sort is not stable, so equal indexes have no fixed order.
            list.Sort((s1, s2) => s1.Item2.CompareTo(s2.Item2));
            foreach (Tuple<Slide, int> tuple in list)
            {
                tuple.Item1.Width = _board.SlideSize.Width;
                tuple.Item1.Height = _board.SlideSize.Height;
                // onAdded runs after sizing but before the slide is in _items.
                _onAdded(tuple.Item1);
                _items.Insert(tuple.Item2, tuple.Item1);
            }
            OnPropertyChanged(nameof(Count));
            // The event lists the slides and indexes in the caller's order, not the sorted one.
            RaiseCollectionChanged(new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, slides)
            { ChangeIndex = indexs });
        }
        #endregion

        #region 删除。

        /// <summary>
        /// 移除当前集合中指定的 <see cref="Slide"/> 对象。
        /// </summary>
        /// <param name="slide">待移除的 <see cref="Slide"/> 对象。</param>
        internal void Delete(Slide slide)
        {
            Delete(new[] { slide });
        }

        /// <summary>
        /// 从当前集合中移除指定集合中的元素。
        /// </summary>
        /// <param name="slides">待移除的集合。</param>
        /// <param name="raiseEvent">指定是否激发事件。</param>
        internal void Delete(IList<Slide> slides, bool raiseEvent = true)
        {
            // Copies the input first. Reset passes _items itself, and removing from a List while
            // enumerating it would throw.
            slides = slides.ToList();
            foreach (Slide element in slides)
            {
                // List.Remove just returns false for a slide that is not here; onRemoved and the
                // size reset still run for it.
                _items.Remove(element);
                _onRemoved(element);
                element.ClearValue(FrameworkElement.WidthProperty);
                element.ClearValue(FrameworkElement.HeightProperty);
            }
            // With raiseEvent false nothing is raised, and the caller (Reset or DeleteAt with
            // indexes) raises its own notification.
            if (raiseEvent)
            {
                OnPropertyChanged(nameof(Count));
                // CurrentIndex is notified because removing slides can shift the current slide's
                // position.
                OnPropertyChanged(nameof(CurrentIndex));
                RaiseCollectionChanged(new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, slides));
            }
        }

        /// <summary>
        /// 移除指定索引位置的 <see cref="Slide"/> 对象。
        /// </summary>
        /// <param name="index">待移除的 <see cref="Slide"/> 对象的索引。</param>
        internal void DeleteAt(int index)
        {
            Delete(new[] { _items[index] });
        }

        internal void DeleteAt(IList<int> indexs)
        {
            // All indexes are resolved to slides before anything is removed, so they refer to the
            // original order. For example, deleting 0 and 2 from [A, B, C] removes A and C.
            List<Slide> slides = indexs.Select(index => _items[index]).ToList();
            Delete(slides, false);
            OnPropertyChanged(nameof(Count));
            OnPropertyChanged(nameof(CurrentIndex));
            RaiseCollectionChanged(new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, slides)
            { ChangeIndex = indexs });
        }
        #endregion

        #region 移动。

        /// <summary>
        /// 移动指定位置的 <see cref="Slide"/> 对象。
        /// </summary>
        /// <param name="moveFrom">要移动的 <see cref="Slide"/> 对象的原始索引。</param>
        /// <param name="moveTo">将要移动到的目标索引。</param>
        internal void Move(int moveFrom, int moveTo)
        {
            // Builds the permutation Sort expects: the identity list with moveFrom taken out and
            // reinserted at moveTo. With 4 slides, Move(0, 2) gives [1, 2, 0, 3].
            if (moveFrom == moveTo)
                return;
            List<int> ints = new List<int>();
            for (int i = 0; i < _items.Count; i++)
            {
                ints.Add(i);
            }
            ints.RemoveAt(moveFrom);
            ints.Insert(moveTo, moveFrom);
            Sort(ints);
        }

        internal void Sort(IList<int> moveTos)
        {
            // There must be one entry per slide. Entry i is the old index of the slide that ends
            // up at position i.
            if (moveTos.Count != _items.Count)
            {
                throw new ArgumentException();
            }
            List<Slide> oldSlides = _items.ToList();
            List<string> oldIds = _items.Select(x => x.Id).ToList();
            // newids[i] is the Id of the slide that belongs at position i.
            List<string> newids = moveTos.Select(x => oldIds[x]).ToList();

            // Walks the target positions in order, pulling each slide out and reinserting it at
            // position id. Every position before id is already final.
            for (int id = 0; id < newids.Count; id++)
            {
                int oldIndex = oldIds.IndexOf(newids[id]);
                // Nothing to do if the right slide is already here.
                if (_items[id].Id == newids[id]) continue;
                // Slides are matched by Id, so Ids need to be distinct; with duplicates, the first
                // match is the one moved.
                Slide s = _items.FirstOrDefault(x => x.Id == oldIds[oldIndex]);
                if (s != null)
                {
                    _items.Remove(s);
                    _items.Insert(id, s);
                }
            }
            var newSlides = _items.ToList();
            OnPropertyChanged(nameof(CurrentIndex));
            // Count is unchanged, so only CurrentIndex is notified. The reorder is reported as one
            // Replace carrying the full new and old orders.
            RaiseCollectionChanged(new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newSlides, oldSlides));
        }
        #endregion

        #region 基主接口实现。
        public IEnumerator<Slide> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<Slide>.Add(Slide item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Internal clear for the owner. Unlike Delete, it reports a Reset rather than a Remove.
        /// </summary>
        internal void Clear()
        {
            foreach (Slide element in _items)
            {
                element.ClearValue(FrameworkElement.WidthProperty);
                element.ClearValue(FrameworkElement.HeightProperty);
                _onRemoved(element);
            }
            _items.Clear();
            OnPropertyChanged(nameof(Count));
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void ICollection<Slide>.Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(Slide item)
        {
            return _items.Contains(item);
        }

        void ICollection<Slide>.CopyTo(Slide[] array, int arrayIndex)
        {
            // Copies in collection order starting at arrayIndex.
            for (int i = 0; i < _items.Count; i++)
            {
                array[arrayIndex + i] = _items[i];
            }
        }

        internal bool Remove(Slide item)
        {
            try
            {
                // The index is read before removal so the event can say where the slide was. It is
                // -1 for a slide that is not present.
                var index = _items.IndexOf(item);
                _items.Remove(item);
                _onRemoved(item);
                item.ClearValue(FrameworkElement.WidthProperty);
                item.ClearValue(FrameworkElement.HeightProperty);
                OnPropertyChanged(nameof(Count));
                // The object cast selects the single-item overload of the event args constructor.
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (object)item, index));
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        bool ICollection<Slide>.Remove(Slide item)
        {
            throw new NotImplementedException();
        }

        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public int CurrentIndex
        {
            // Recomputed from the board's current slide on each read; this collection stores no
            // current position.
            get { return _board.IndexOf(_board.CurrentSlide); }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        void IList<Slide>.Insert(int index, Slide slide)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks up the slide at index and removes it through Remove, which raises a single-item
        /// Remove event.
        /// </summary>
        internal void RemoveAt(int index)
        {
            Remove(_items[index]);
        }

        void IList<Slide>.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        public int IndexOf(Slide slide)
        {
            return _items.IndexOf(slide);
        }

        public void Move(Slide slide, int index, bool raiseEvent = true)
        {
            // Reorders one slide directly, without Sort. Passing false for raiseEvent moves it
            // without any notification.
            int oldIndex = _items.IndexOf(slide);
            if (oldIndex == index)
                return;
            _items.Remove(slide);
            // index is a position in the list after the slide has been taken out.
            _items.Insert(index, slide);
            if (!raiseEvent)
            {
                return;
            }
            OnPropertyChanged(nameof(CurrentIndex));
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, new[] { slide }, index, oldIndex));
        }

        public Slide this[int index]
        {
            get { return _items[index]; }
            set { throw new NotImplementedException(); }
        }
        #endregion

        #region 事件。

        /// <summary>
        /// 当集合发生更改（添加、移除、移动或修改）时在操作完成后触发。
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// 激发 <see cref="CollectionChanged"/> 事件。
        /// </summary>
        /// <param name="e">事件激发参数。</param>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copies the handler to a local before the null check, so an unsubscribe in between
            // cannot leave it null at the call.
            var eh = CollectionChanged;
            eh?.Invoke(this, e);
        }

        /// <summary>
        /// 当属性值发送更改，除了类型项的更改。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies a name only when none is passed. Every call in this class
        /// passes one with nameof.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        internal void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var eh = PropertyChanged;
            eh?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }
}
