/*
 * Generic handler signatures for value changes, one plain and one routed.
 */
namespace Sytazo.Paint
{
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangeEventArgs<T> e);
    public delegate void ValueChangedRoutedEventHandler<T>(object sender, ValueChangedRoutedEventArgs<T> e);
}
