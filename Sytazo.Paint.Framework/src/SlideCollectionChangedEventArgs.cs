/*
 * Extends the standard collection-change arguments with ChangeIndex, a list of slide positions.
 * SlideCollection fills it for inserts, index-based deletes and reorders. Most constructors only
 * forward to the base class. The two four-argument constructors, which the base accepts only for
 * Move actions, also read ChangeIndex from the changed item itself. Events raised for removal by
 * slide, Reset or Clear leave it null or use the plain base type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Sytazo.Paint.Framework
{
    public class SlideCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action) : base(action)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem) : base(action, changedItem)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index) : base(action, changedItem, index)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems) : base(action, changedItems)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems, int startingIndex) : base(action, changedItems, startingIndex)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem) : base(action, newItem, oldItem)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index) : base(action, newItem, oldItem, index)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems) : base(action, newItems, oldItems)
        {
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems, int startingIndex) : base(action, newItems, oldItems, startingIndex)
        {
        }

        /// <summary>
        /// 转换为索引集合
        /// </summary>
        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index, int oldIndex) : base(action, changedItem, index, oldIndex)
        {
            // The changed item is expected to be the index list. A null item gives null, but a
            // non-null item that is not an IList<int> throws InvalidCastException.
            ChangeIndex = (IList<int>)changedItem;
        }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems, int index, int oldIndex) : base(action, changedItems, index, oldIndex)
        {
            // Soft cast: if the list is not an IList<int>, ChangeIndex stays null instead of
            // throwing. SlideCollection.Sort reaches this overload when its permutation is an
            // IList.
            ChangeIndex = changedItems as IList<int>;
        }

        /// <summary>
        /// The setter is internal, so it is filled only inside this assembly, through object
        /// initializers or the Move constructors above. Readers should expect null when neither
        /// happened.
        /// </summary>
        public IList<int> ChangeIndex { get => _changeIndex; internal set => _changeIndex = value; }
        private IList<int> _changeIndex;
    }
}
