/*
 * Generic handler signature for routed changes inside an inner collection.
 */
namespace Sytazo.Paint
{
    public delegate void RoutedInnerCollectionChangedEventHandler<T>(object sender, RoutedInnerCollectionChangedEventArgs<T> e);
}
