/*
 * Routed event data holding a snapshot of the changed items: the given list is copied into a
 * private array, so later edits to it are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    public class RoutedCollectionChangedEventArgs<T> : RoutedEventArgs
    {
        private readonly T[] _items;

        public RoutedCollectionChangedEventArgs(RoutedEvent routedEvent, IList<T> items)
            : base(routedEvent)
        {
            _items = new T[items.Count];
            items.CopyTo(_items, 0);
        }

        public IList<T> Items => _items;
    }
}
