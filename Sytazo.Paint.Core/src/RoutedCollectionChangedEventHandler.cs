/*
 * Declares a generic handler signature that takes RoutedCollectionChangedEventArgs of the same
 * type T.
 */
using System;

namespace Sytazo.Paint
{
    public delegate void RoutedCollectionChangedEventHandler<T>(Object sender,
        RoutedCollectionChangedEventArgs<T> e);
}
