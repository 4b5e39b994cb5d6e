/*
 * Carries the element whose clip geometry changed, and uses that same element as the routed
 * event's source.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public class ElementClipGeometryChangedEventArgs : RoutedEventArgs
    {
        public ElementClipGeometryChangedEventArgs(RoutedEvent routedEvent, Element element) : base(routedEvent, element)
        {
            Element = element;
        }

        public Element Element { get; private set; }
    }
}
