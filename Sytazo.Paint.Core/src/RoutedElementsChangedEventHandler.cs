/*
 * Declares the handler signature for routed element changes, taking
 * RoutedElementsChangedEventArgs.
 */
using System;

namespace Sytazo.Paint
{
    public delegate void RoutedElementsChangedEventHandler(Object sender, RoutedElementsChangedEventArgs e);
}
