/*
 * Routed event data carrying an array of selected FileItems; the array stays null until the raiser
 * assigns it.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class FileItemSelectionChangedEventArgs : System.Windows.RoutedEventArgs
    {
        public FileItem[] FileItems { get; set; }

        public FileItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
