/*
 * Adds a ChangeIndex list to NotifyCollectionChangedEventArgs, so a batch insert or removal of
 * slides can report positions that are not contiguous. The base type's single starting index
 * cannot express that. Each constructor forwards unchanged to the base overload with the same
 * parameters, so the base type's checks for each action still apply.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Sytazo.Paint
{
    public class SlideCollectionChangedEventArgs:NotifyCollectionChangedEventArgs
    {
        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action)
            : base(action) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem)
            : base(action, changedItem) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index)
            : base(action, changedItem, index) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems)
            : base(action, changedItems) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems, int startingIndex)
            : base(action, changedItems, startingIndex) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem)
            : base(action, newItem, oldItem) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem, int index)
            : base(action, newItem, oldItem, index) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
            : base(action, newItems, oldItems) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems, int startingIndex)
            : base(action, newItems, oldItems, startingIndex) { }

        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, object changedItem,int index,int oldIndex)
            : base(action, changedItem, index, oldIndex) { }
        /// <summary>
        /// Like every constructor here, this leaves ChangeIndex null. SlideCollection sets it only
        /// for InsertAt and for DeleteAt with a list of indexes.
        /// </summary>
        public SlideCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems,int index,int oldIndex)
            : base(action, changedItems, index, oldIndex) { }

        ///当操作为批量插入或删除时，此属性为对应的索引位置
        public IList<int> ChangeIndex { get;internal set; }

    }
}
