using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Old and new value pair for a routed event.
    /// </summary>
    public class ValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
