/*
 * Generic handler signature for routed collection-change events of item type T.
 */
namespace Sytazo.Paint
{
    public delegate void RoutedCollectionChangedEventHandler<T>(object sender, RoutedCollectionChangedEventArgs<T> e);
}
