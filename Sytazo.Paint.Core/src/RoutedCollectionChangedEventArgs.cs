/*
 * Routed event data holding a snapshot of the changed items. The constructor copies the list into
 * a private array, so later changes to the caller's list do not appear in Items. The ElementDelta
 * subclass adds IsFinalState, which defaults to true.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint {
    /// <summary>
    /// Provides event data for the CollectionChanged event.
    /// </summary>
    public class RoutedCollectionChangedEventArgs<T> : RoutedEventArgs {
        private readonly T[] _items;

        public RoutedCollectionChangedEventArgs(RoutedEvent routedEvent, IList<T> items)
            : base(routedEvent) {
            _items = new T[items.Count];
            // Items returns this array itself, typed as IList, so its size cannot change.
            items.CopyTo(_items, 0);
        }

        public IList<T> Items {
            get { return _items; }
        }
    }

    /// <summary>
    /// Provides event data for the TransformAccumulationChanged and TransformDeltaChanged event.
    /// </summary>
    public class RoutedElementsChangedEventArgs : RoutedCollectionChangedEventArgs<ElementDelta> {
        public RoutedElementsChangedEventArgs(RoutedEvent routedEvent, IList<ElementDelta> items, bool isFinalState=true)
            : base(routedEvent, items) {
            IsFinalState = isFinalState;
        }

        public bool IsFinalState {
            get; private set;
        }
    }
}
