/*
 * Defines two obsolete lock-event argument types that are hidden from editor completion. One is a
 * routed variant carrying the slide and the element. The other is a plain EventArgs variant
 * holding the same two references, which FromRoutedEventArgs copies across from a routed instance.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Actions;

[Obsolete("请使用 ElementIsLockedChangedRoutedEventArgs 代替")]
[EditorBrowsable(EditorBrowsableState.Never)]
public class ElementLockRoutedEventArgs : RoutedEventArgs
{
    private Element _Element;

    public Element Element
    {
        get => _Element;
        internal set => _Element = value;
    }

    private Slide _Slide;

    public Slide Slide
    {
        get => _Slide;
        internal set => _Slide = value;
    }

    /// <summary>
    /// The slide is passed to the base constructor as the event source; RoutedEvent is then
    /// assigned again here, so the event identity is set both ways.
    /// </summary>
    public ElementLockRoutedEventArgs(RoutedEvent routedEvent, Slide slide, Element element) : base(routedEvent, slide)
    {
        RoutedEvent = routedEvent;
        Slide = slide;
        Element = element;
    }
}

#pragma warning disable CS0618
[Obsolete("请使用 ElementIsLockedChangedEventArgs 代替")]
[EditorBrowsable(EditorBrowsableState.Never)]
public class ElementLockEventArgs : EventArgs
{
    private Element _Element;

    public Element Element
    {
        get => _Element;
        internal set => _Element = value;
    }

    private Slide _Slide;

    public Slide Slide
    {
        get => _Slide;
        internal set => _Slide = value;
    }

    public ElementLockEventArgs(Slide slide, Element element)
    {
        Slide = slide;
        Element = element;
    }

    public static ElementLockEventArgs FromRoutedEventArgs(ElementLockRoutedEventArgs e)
    {
        return new ElementLockEventArgs(e.Slide, e.Element);
    }
}
