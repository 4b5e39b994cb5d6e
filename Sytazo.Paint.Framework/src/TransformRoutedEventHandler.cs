/*
 * Handler signature for routed transform events with TransformRoutedEventArgs.
 */
namespace Sytazo.Paint.Framework
{
    public delegate void TransformRoutedEventHandler(object sender, TransformRoutedEventArgs e);
}
