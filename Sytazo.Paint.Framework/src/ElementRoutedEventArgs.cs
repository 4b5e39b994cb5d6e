/*
 * Routed event data whose Source and OriginalSource are typed as Element. The getters cast, so
 * reading them when the source is not an Element throws InvalidCastException.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class ElementRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Hides the base property with new, so code holding a RoutedEventArgs reference still sees
        /// the untyped one.
        /// </summary>
        new public Element Source
        {
            get => (Element)base.Source;
            set => base.Source = value;
        }

        new public Element OriginalSource => (Element)base.OriginalSource;

        public ElementRoutedEventArgs()
            : base()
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
