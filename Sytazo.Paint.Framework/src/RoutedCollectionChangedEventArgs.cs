/*
 * Routed event data for a changed collection. One form works over any item type, and a variant for
 * element deltas also says whether the change is final.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework
{
    public class RoutedCollectionChangedEventArgs<T> : RoutedEventArgs
    {
        private readonly IList<T> items;

        public RoutedCollectionChangedEventArgs(RoutedEvent routedEvent, IList<T> items)
            : base(routedEvent)
        {
            // ToArray copies the items, so later edits to the caller's list do not show. Because
            // the copy is an array, Add or Remove on Items throws NotSupportedException.
            this.items = items.ToArray();
        }

        public IList<T> Items => this.items;
    }

    public class RoutedElementsChangedEventArgs : RoutedCollectionChangedEventArgs<ElementDelta>
    {
        private bool isFinalState;

        public RoutedElementsChangedEventArgs(RoutedEvent routedEvent, IList<ElementDelta> items, bool isFinalState = true)
            : base(routedEvent, items)
        {
            // Defaults to true, meaning the whole process has ended.
            this.IsFinalState = isFinalState;
        }

        /// <summary>
        /// 是否为终结状态，
        /// True：整个过程结束，可以用此时相关操作
        /// False：过程中，此时道具场景可能不稳定（无撤销栈）
        /// </summary>
        public bool IsFinalState
        {
            get => this.isFinalState;
            private set => this.isFinalState = value;
        }
    }
}
