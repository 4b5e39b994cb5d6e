/*
 * Routed event data that carries a source object and a Show flag.
 */
using System.Windows;

namespace Sytazo.Paint.Shapes
{
    public class ShapeRoutedEventArgs : RoutedEventArgs
    {
        public bool Show;

        public ShapeRoutedEventArgs(RoutedEvent myEvent, object obj, bool show) : base(myEvent, obj)
        {
            Show = show;
        }
    }
}
