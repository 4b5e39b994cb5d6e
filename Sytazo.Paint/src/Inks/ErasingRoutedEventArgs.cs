/*
 * Common base for the erase routed event args; both constructors just pass the routed event, and
 * optionally the source, to RoutedEventArgs.
 */
using System.Windows;

namespace Sytazo.Paint.Inks
{
    public class ErasingRoutedEventArgs : RoutedEventArgs
    {
        public ErasingRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ErasingRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
