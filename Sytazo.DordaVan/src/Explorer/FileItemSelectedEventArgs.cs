/*
 * Routed event data carrying a single selected FileItem, which the raiser sets after construction.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class FileItemSelectedEventArgs : System.Windows.RoutedEventArgs
    {
        public FileItem FileItem { get; set; }

        public FileItemSelectedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
