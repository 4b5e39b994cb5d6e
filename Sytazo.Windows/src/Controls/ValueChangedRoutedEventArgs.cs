/*
 * Routed event data that holds a value's old and new state, fixed when it is built, with a
 * matching handler delegate for routed value-change events.
 */
using System.Windows;

namespace Sytazo.Windows.Controls
{
    public class ValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// This overload also passes a source to the base constructor. The other one leaves the
        /// source unset.
        /// </summary>
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue, object source)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }

    /// <summary>
    /// Handler of a routed event that carries an old and new value.
    /// </summary>
    public delegate void ValueChangedRoutedEventHandler<T>(object sender, ValueChangedRoutedEventArgs<T> e);
}
