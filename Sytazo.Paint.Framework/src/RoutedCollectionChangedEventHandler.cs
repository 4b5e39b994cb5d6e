/*
 * Generic handler for routed collection changes, typed by the item type T.
 */
namespace Sytazo.Paint.Framework
{
    public delegate void RoutedCollectionChangedEventHandler<T>(object sender, RoutedCollectionChangedEventArgs<T> e);
}
