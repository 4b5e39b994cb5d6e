/*
 * Keeps a Board's ordered slides and reports each change through CollectionChanged and
 * PropertyChanged. Adding, resetting and removing go through the private list and the owner's
 * onAdded/onRemoved callbacks. On the way in, a slide is sized to the board's SlideSize; on the
 * way out, that size is cleared, unless the slide keeps an independent size. The IList/ICollection
 * mutators are implemented explicitly and throw NotImplementedException. Outside code can
 * therefore only enumerate, index, search and call Move(Slide, int). CurrentIndex is derived from
 * the board's current slide, so it is re-announced when positions shift.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public sealed class SlideCollection : IList<Slide>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// board supplies SlideSize and CurrentSlide; onAdded and onRemoved run once for each slide
        /// as it enters or leaves the list.
        /// </summary>
        internal SlideCollection(Board board, Action<Slide> onAdded, Action<Slide> onRemoved)
        {
            _board = board;
            _slides = new List<Slide>();
            _onAdded = onAdded;
            _onRemoved = onRemoved;
        }
        
        /// <summary>
        /// Replaces the whole content. The old slides leave silently, though they still trigger
        /// onRemoved and size clearing. The new slides are then sized and added, and a single Reset
        /// notification follows.
        /// </summary>
        internal void Reset(IEnumerable<Slide> slides)
        {
            // Passing _slides itself is allowed because Delete iterates over a ToList copy.
            Delete(_slides, false);
            foreach (Slide slide in slides)
            {
                if (ShouldChangeSize(slide))
                {
                    slide.Width = _board.SlideSize.Width;
                    slide.Height = _board.SlideSize.Height;
                }
                
                _onAdded(slide);
                _slides.Add(slide);
            }
            OnPropertyChanged(nameof(Count));

            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// True when either dimension is unset (NaN) or the slide is not flagged to keep its own
        /// size. For example, Width 800, Height 600 with KeepIndependentSize true gives false, so
        /// the slide keeps its size.
        /// </summary>
        private static bool ShouldChangeSize(Slide slide)
            => double.IsNaN(slide.Width) || double.IsNaN(slide.Height) || !SpecialSlide.GetKeepIndependentSize(slide);

        internal void AddRange(IEnumerable<Slide> slides)
        {
            // ToList enumerates the sequence once; the slides are appended after the current last
            // slide.
            Insert(slides.ToList());
        }
        
        internal void Insert(Slide slide)
        {
            // Appending means the target index equals the current count.
            InsertAt(new []{slide}, new []{_slides.Count});
        }

        internal void Insert(IList<Slide> slides)
        {
            var indexes = new List<int>(slides.Count);
            // Indexes run on from the current end; for example, 3 slides added to a list of 5 get
            // indexes 5, 6 and 7.
            for (var i = 0; i < slides.Count; i++)
            {
                indexes.Add(_slides.Count + i);
            }
            InsertAt(slides, indexes);
        }
        
        internal void InsertAt(Slide slide, int index)
        {
            InsertAt(new []{slide}, new []{index});
        }

        /// <summary>
        /// Each slide is placed at its paired index, which is its final position after all inserts.
        /// Indexes must not exceed the count at the moment each insert happens. Count mismatch or
        /// null arguments throw before anything changes.
        /// </summary>
        internal void InsertAt(IList<Slide> slides, IList<int> indexes)
        {
            if (slides == null)
            {
                throw new ArgumentNullException(nameof(slides));
            }
            if (indexes == null)
            {
                throw new ArgumentNullException(nameof(indexes));
            }
            if (slides.Count != indexes.Count)
            {
                throw new InvalidOperationException("插入的集合数与位置数不一致");
            }

            // Captured first so that CurrentIndex is announced only when the current slide's
            // position actually changed.
            var indexBeforeChange = CurrentIndex;

            // 插入时，坐标小的先插入，以免坐标大的排到了更后面去
            var sortInsertSlides = slides.Select((t, index) => (t, indexes[index])).ToList();
            // Example: in [A,B,C], inserting X@3 and Y@0 in sorted order gives [Y,A,B,X,C], so X
            // ends at 3. Unsorted, the result would be [Y,A,B,C,X], leaving X at 4. Equal indexes
            // are ordered arbitrarily, since List.Sort is unstable.
            sortInsertSlides.Sort((s1, s2) => s1.Item2.CompareTo(s2.Item2));
            foreach (var (slide, index) in sortInsertSlides)
            {
                if (ShouldChangeSize(slide))
                {
                    slide.Width = _board.SlideSize.Width;
                    slide.Height = _board.SlideSize.Height;
                }

                _onAdded(slide);
                _slides.Insert(index, slide);
            }

            var indexAfterChange = CurrentIndex;

            OnPropertyChanged(nameof(Count));
            if (indexBeforeChange != indexAfterChange)
            {
                OnPropertyChanged(nameof(CurrentIndex));
            }
            // The event carries the slides as NewItems and the indexes, in caller order, as
            // ChangeIndex. A slide list that is not an IList is passed as one single item.
            if (slides is IList notGenericSlides)
            {
                RaiseCollectionChanged(new SlideCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, notGenericSlides) { ChangeIndex = indexes });
            }
            else
            {
                RaiseCollectionChanged(new SlideCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, (object)slides) { ChangeIndex = indexes });
            }
        }

        internal void Delete(Slide slide)
        {
            Delete(new []{slide});
        }
        
        /// <summary>
        /// Removes each slide, runs onRemoved, then clears the board-given Width/Height. Reset and
        /// DeleteAt pass raiseEvent false and send their own notifications.
        /// </summary>
        internal void Delete(IList<Slide> slides, bool raiseEvent = true)
        {
            // Iterates over a copy, so the caller may pass _slides itself.
            var removedSlides = slides.ToList();
            foreach (var slide in removedSlides)
            {
                // Membership is checked only when DebuggingProperties.IsDebug is set.
                if (DebuggingProperties.IsDebug && !_slides.Contains(slide))
                {
                    throw new ArgumentException("要删除的 Slide 不在 Board，不能删除不存在的Slide，id=" + slide.Id);
                }

                _slides.Remove(slide);
                _onRemoved(slide);

                if (ShouldChangeSize(slide))
                {
                    slide.ClearValue(FrameworkElement.WidthProperty);
                    slide.ClearValue(FrameworkElement.HeightProperty);
                }
            }

            if (raiseEvent)
            {
                OnPropertyChanged(nameof(Count));
                OnPropertyChanged(nameof(CurrentIndex));
                // CurrentIndex is announced unconditionally. The Remove event has no starting
                // index and no ChangeIndex.
                RaiseCollectionChanged(new SlideCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, removedSlides));
            }
        }

        internal void DeleteAt(int index)
        {
            Delete(new[] { _slides[index] });
        }

        /// <summary>
        /// All indexes are resolved to slides before any removal, so they refer to the old
        /// positions and their order does not matter. For example, [0,2] on [A,B,C] removes A and
        /// C, and the event carries these indexes as ChangeIndex.
        /// </summary>
        internal void DeleteAt(IList<int> indexes)
        {
            var removedSlides = indexes.Select(index => _slides[index]).ToList();
            Delete(removedSlides, false);

            OnPropertyChanged(nameof(Count));
            OnPropertyChanged(nameof(CurrentIndex));
            RaiseCollectionChanged(new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedSlides)
                { ChangeIndex = indexes });
        }

        /// <summary>
        /// Builds the identity permutation, moves entry moveFrom to position moveTo, and hands the
        /// result to Sort. For example, with 4 slides, Move(0,2) gives [1,2,0,3]: old slide 0 lands
        /// at index 2, and slides 1 and 2 shift up.
        /// </summary>
        internal void Move(int moveFrom, int moveTo)
        {
            if (moveFrom == moveTo)
            {
                return;
            }
            var sortedIndex = new List<int>(_slides.Count);
            for (var i = 0; i < _slides.Count; i++)
            {
                sortedIndex.Add(i);
            }

            sortedIndex.RemoveAt(moveFrom);
            sortedIndex.Insert(moveTo, moveFrom);
            Sort(sortedIndex);
        }

        /// <summary>
        /// moveTos[i] is the old index of the slide that should end up at position i. Its length
        /// must equal Count, otherwise ArgumentException is thrown.
        /// </summary>
        internal void Sort(IList<int> moveTos)
        {
            if (moveTos.Count != _slides.Count)
            {
                throw new ArgumentException();
            }

            // Ids are snapshotted so the targets can still be found while the list is being
            // rearranged. Slides are matched by Id and placed front to back by removing and
            // reinserting them.
            var oldIds = _slides.Select(x => x.Id).ToList();
            var ids = moveTos.Select(x => oldIds[x]).ToList();
            for (var i = 0; i < ids.Count; i++)
            {
                var oldIndex = oldIds.IndexOf(ids[i]);
                // This slot already holds the right slide, so nothing moves.
                if (_slides[i].Id == ids[i])
                {
                    continue;
                }
                var slide = _slides.FirstOrDefault(x => x.Id == oldIds[oldIndex]);
                if (slide != null)
                {
                    _slides.Remove(slide);
                    _slides.Insert(i, slide);
                }
            }
            // Count is unchanged, so only CurrentIndex is announced, even when no slide moved.
            OnPropertyChanged(nameof(CurrentIndex));

            SlideCollectionChangedEventArgs e;
            // The Move event carries the permutation itself as the changed item, with both indexes
            // 0. SlideCollectionChangedEventArgs copies that permutation into ChangeIndex.
            if (moveTos is IList moveTosList)
            {
                e = new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, moveTosList, 0, 0);
            }
            else
            {
                e = new SlideCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, (object)moveTos, 0, 0);
            }
            RaiseCollectionChanged(e);
        }
        
        public IEnumerator<Slide> GetEnumerator()
        {
            return _slides.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adding is possible only through the internal Insert methods.
        /// </summary>
        void ICollection<Slide>.Add(Slide item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sizes are cleared before onRemoved runs, and the list is emptied only after every
        /// callback. A single Reset event follows.
        /// </summary>
        internal void Clear()
        {
            foreach (var slide in _slides)
            {
                if (ShouldChangeSize(slide))
                {
                    slide.ClearValue(FrameworkElement.WidthProperty);
                    slide.ClearValue(FrameworkElement.HeightProperty);
                }
                _onRemoved(slide);
            }
            _slides.Clear();
            OnPropertyChanged(nameof(Count));
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Reset));
        }

        void ICollection<Slide>.Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(Slide item)
        {
            return _slides.Contains(item);
        }

        /// <summary>
        /// Writes the slides from arrayIndex onward; the array needs room for Count items past that
        /// point.
        /// </summary>
        void ICollection<Slide>.CopyTo(Slide[] array, int arrayIndex)
        {
            for (var i = 0; i < _slides.Count; i++)
            {
                array[arrayIndex + i] = _slides[i];
            }
        }

        /// <summary>
        /// Returns false if the slide is absent. Otherwise it removes the slide, runs onRemoved,
        /// clears the board-given size and raises a Remove event with the old index. An
        /// InvalidOperationException from any of these steps, including handlers, is caught and
        /// returns false, even though the slide may already be gone.
        /// </summary>
        internal bool Remove(Slide slide)
        {
            try
            {
                var index = _slides.IndexOf(slide);
                if (index < 0)
                {
                    return false;
                }
                _slides.Remove(slide);
                _onRemoved(slide);
                if (ShouldChangeSize(slide))
                {
                    slide.ClearValue(FrameworkElement.WidthProperty);
                    slide.ClearValue(FrameworkElement.HeightProperty);
                }
                OnPropertyChanged(nameof(Count));
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, slide, index));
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

        public int Count => _slides.Count;

        /// <summary>
        /// -1 when the board's current slide is not in the list.
        /// </summary>
        public int CurrentIndex => IndexOf(_board.CurrentSlide);

        public bool IsReadOnly => false;

        void IList<Slide>.Insert(int index, Slide slide)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An out-of-range index throws from the list indexer before Remove runs.
        /// </summary>
        internal void RemoveAt(int index)
        {
            Remove(_slides[index]);
        }

        void IList<Slide>.RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        public int IndexOf(Slide slide)
        {
            return _slides.IndexOf(slide);
        }

        /// <summary>
        /// Like Move(int, int), this shifts the pages in between. raiseEvent false skips
        /// notification entirely.
        /// </summary>
        public void Move(Slide slide, int index, bool raiseEvent = true)
        {
            // index is the slide's final position. Removing first shifts later slides down; for
            // example, moving B to 3 in [A,B,C,D] yields [A,C,D,B].
            var oldIndex = _slides.IndexOf(slide);
            if (oldIndex == index)
            {
                return;
            }

            _slides.Remove(slide);
            _slides.Insert(index, slide);

            if (!raiseEvent)
            {
                return;
            }

            OnPropertyChanged(nameof(CurrentIndex));
            // A standard Move event with the new and old index; ChangeIndex is not involved here.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Move, new[] { slide }, index, oldIndex));
        }

        public Slide this[int index]
        {
            get => _slides[index];
            // Slides cannot be replaced by index.
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Occurs when an item is added, removed, or when the whole list is refreshed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Handlers run synchronously after the list has already changed, so an exception from a
        /// handler reaches the caller with the change in place.
        /// </summary>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        internal void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Its order is the slide order; every index and CurrentIndex refers to it.
        /// </summary>
        private readonly List<Slide> _slides;

        private readonly Board _board;
        
        private readonly Action<Slide> _onAdded;

        private readonly Action<Slide> _onRemoved;
    }
}
