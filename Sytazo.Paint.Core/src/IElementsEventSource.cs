/*
 * Publishes notifications about the element collection. Additions, removals and selection changes
 * carry ElementsEventArgs, while general changes carry ElementsChangedEventArgs.
 */
using System;

namespace Sytazo.Paint
{
    public interface IElementsEventSource
    {
        event EventHandler<ElementsEventArgs> ElementsAdded;
        event EventHandler<ElementsEventArgs> ElementsRemoved;
        event EventHandler<ElementsEventArgs> SelectionChanged;
        event EventHandler<ElementsChangedEventArgs> ElementsChanged;
    }
}
