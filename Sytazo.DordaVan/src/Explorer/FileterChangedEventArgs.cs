/*
 * Routed event data carrying a FileFilter for a filter change; the raiser assigns the filter after
 * construction.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class FileterChangedEventArgs : System.Windows.RoutedEventArgs
    {
        public FileFilter FileFilter{ get; set; }

        public FileterChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
