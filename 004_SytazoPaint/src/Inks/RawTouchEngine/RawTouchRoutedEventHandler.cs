/*
 * Handler signature for routed raw touch events and their arguments.
 */
namespace Sytazo.Paint.Inks.RawTouchEngine
{
    public delegate void RawTouchRoutedEventHandler(object sender, RawTouchEventArgs e);
}
