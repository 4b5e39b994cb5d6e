/*
 * Routed collection-change data that also carries a root and a parent object, stored as passed,
 * alongside the items copied by the base class.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    public class RoutedInnerCollectionChangedEventArgs<T> : RoutedCollectionChangedEventArgs<T>
    {
        public RoutedInnerCollectionChangedEventArgs(RoutedEvent routedEvent, object root, object parent, IList<T> items)
            : base(routedEvent, items)
        {
            Root = root;
            Parent = parent;
        }

        public object Root { get; }

        public object Parent { get; }
    }
}
