namespace Sytazo.Paint
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Sytazo.Windows;

    public class SlideCollection : IList<Slide>, INotifyCollectionChanged
    {
        private readonly ItemCollection _items;

        private readonly Board _board;

        internal SlideCollection(Board board)
        {
            _board = board;
            // This is the board's own item collection, so every change made here is at once what
            // the board shows. Changes made straight on board.Items bypass this class and raise no
            // event here.
            _items = board.Items;
        }

        internal void AddRange(IEnumerable<Slide> slides)
        {
            // Each slide goes through Insert, so each gets its board set and raises its own Add
            // event; there is no single batch event.
            slides.ForEach((slide, i) => Insert(Count, slide));
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        public IEnumerator<Slide> GetEnumerator()
        {
            // Cast throws if the board holds an item that is not a Slide.
            return _items.Cast<Slide>().GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.</exception>
        void ICollection<Slide>.Add(Slide item)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only. </exception>
        internal void Clear()
        {
            _items.Clear();
            // Reset carries no items or indexes; listeners have to re-read the whole list.
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Changes from outside go through the internal members instead, which set the slide's
        /// board and raise the matching event. The explicit interface mutators all throw.
        /// </summary>
        void ICollection<Slide>.Clear()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        public bool Contains(Slide item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param><param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param><exception cref="T:System.ArgumentNullException"><paramref name="array"/> is null.</exception><exception cref="T:System.ArgumentOutOfRangeException"><paramref name="arrayIndex"/> is less than 0.</exception><exception cref="T:System.ArgumentException"><paramref name="array"/> is multidimensional.-or-<paramref name="arrayIndex"/> is equal to or greater than the length of <paramref name="array"/>.-or-The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"/> is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>.-or-Type <paramref name="T"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.</exception>
        void ICollection<Slide>.CopyTo(Slide[] array, int arrayIndex)
        {
            // The slides are copied in order, starting at array[arrayIndex], so the array needs
            // Count free places from there. An item that is not a Slide is copied as null.
            for (var i = 0; i < _items.Count; i++)
                array[arrayIndex + i] = _items[i] as Slide;
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.</exception>
        internal bool Remove(Slide item)
        {
            try
            {
                // The index is taken before removal, since once the slide is gone IndexOf would
                // give -1 and the Remove event could not say where it was.
                var index = _items.IndexOf(item);
                if (index < 0)
                    return false;
                _items.Remove(item);
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                return true;
            }
            catch (System.InvalidOperationException)
            {
                return false;
            }
        }

        bool ICollection<Slide>.Remove(Slide item)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public int Count { get { return _items.Count; } }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="slide"/> should be inserted.</param><param name="slide">The object to insert into the <see cref="T:System.Collections.Generic.IList`1"/>.</param><exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.</exception><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.</exception>
        internal void Insert(int index, Slide slide)
        {
            // The slide is tied to this board before it enters the items, so it already knows its
            // board when it shows up and when listeners hear of it.
            slide.ParentBoard = _board;
            _items.Insert(index, slide);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, slide, index));
        }

        void IList<Slide>.Insert(int index, Slide slide)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Removes the <see cref="T:System.Collections.Generic.IList`1"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param><exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.</exception><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.</exception>
        internal void RemoveAt(int index)
        {
            // An index outside the items throws here, before Remove runs.
            Remove((Slide)_items[index]);
        }

        void IList<Slide>.RemoveAt(int index)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1"/>.
        /// </summary>
        /// <returns>
        /// The index of <paramref name="slide"/> if found in the list; otherwise, -1.
        /// </returns>
        /// <param name="slide">The object to locate in the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
        public int IndexOf(Slide slide)
        {
            return _items.IndexOf(slide);
        }

        /// <summary>
        /// Moves a slide to index within the board's items. Nothing happens, and nothing is
        /// announced, when the slide is already at index. With raiseEvent false the items still
        /// move and the selection is kept, but listeners are not told.
        /// </summary>
        public void Move(Slide slide, int index, bool raiseEvent = true)
        {
            var oldIndex = _items.IndexOf(slide);
            if (oldIndex != index)
            {
                //移动画板上的页
                //移动前判断是否选择的是移动的这一页，要放到后面来
                var selected = _board.SelectedValue == slide;
                _items.Remove(slide);
                _items.Insert(index, slide);
                if (selected) //如果当前选择的是那一页，移动后还要保持选中状态，id我们要放到最后选，因为之前如果选中，会自动置空选择
                    _board.SelectedValue = slide;

                if (!raiseEvent)
                    return;

                // The Move args take the new index first and the old one second; moving a slide
                // from 0 to 2 announces index 2 and oldIndex 0.
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, 
                                                                            new[] { slide }, 
                                                                            index, 
                                                                            oldIndex));
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Slide"/> at the specified index.
        /// </summary>
        public Slide this[int index] { get { return _items[index] as Slide; } set { throw new System.NotSupportedException(); } }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public virtual void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler first means a listener that unsubscribes between the null check
            // and the call cannot cause a null call.
            var handler = CollectionChanged;
            if (handler != null) 
                handler(this, e);
        }
    }
}
