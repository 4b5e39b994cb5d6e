/*
 * Delegate signature for events that carry RoutedElementsChangedEventArgs.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public delegate void RoutedElementsChangedEventHandler(object sender, RoutedElementsChangedEventArgs e);
}
