/*
 * Element-lock event data comes in two forms. One is routed, and the slide is both its source and
 * its Slide value. The other is a plain EventArgs, which FromRoutedEventArgs builds by copying the
 * routed form's Slide and Element.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    public class ElementLockRoutedEventArgs : RoutedEventArgs
    {
        public Element Element { get; internal set; }
        public Slide Slide { get; internal set; }
        /// <summary>
        /// The slide is passed to the base constructor as the routed event's source, and is also
        /// kept in Slide.
        /// </summary>
        public ElementLockRoutedEventArgs(RoutedEvent routedEvent, Slide slide, Element element) : base(routedEvent, slide)
        {
            RoutedEvent = routedEvent;
            Slide = slide;
            Element = element;
        }
    }

    public class ElementLockEventArgs : EventArgs
    {
        public Element Element { get; internal set; }
        public Slide Slide { get; internal set; }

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
}
