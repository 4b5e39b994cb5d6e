/*
 * Routed event data that exposes Source and OriginalSource as IElement, hiding the base properties
 * typed as object.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public class ElementRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The getter casts the base source, so reading it when the source is not an IElement
        /// throws InvalidCastException. The setter passes the value through to the base property.
        /// </summary>
        public new IElement Source
        {
            get
            {
                return (IElement)base.Source;
            }
            set
            {
                base.Source = value;
            }
        }

        public new IElement OriginalSource
        {
            get
            {
                return (IElement)base.OriginalSource;
            }
        }

        public ElementRoutedEventArgs()
        {
        }

        public ElementRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ElementRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
