/*
 * Routed event data for element deltas that adds an IsFinalState flag, true by default, to the
 * item snapshot copied by its base class.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    public class RoutedElementsChangedEventArgs : RoutedCollectionChangedEventArgs<ElementDelta>
    {
        public RoutedElementsChangedEventArgs(RoutedEvent routedEvent, IList<ElementDelta> items, bool isFinalState = true)
            : base(routedEvent, items)
        {
            IsFinalState = isFinalState;
        }

        public bool IsFinalState { get; private set; }
    }
}
