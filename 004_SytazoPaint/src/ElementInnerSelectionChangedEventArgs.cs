/*
 * Plain event data that keeps the root, parent and item list given at construction, read-only
 * afterwards; the item list is stored as passed, not copied.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public class ElementInnerSelectionChangedEventArgs : EventArgs
    {
        public ElementInnerSelectionChangedEventArgs(object root, object parent, IList<object> items)
        {
            Root = root;
            Parent = parent;
            Items = items;
        }

        public object Root { get; }

        public object Parent { get; }

        public IList<object> Items { get; }
    }
}
