/*
 * Routed event data carrying the clicked RootItem; NavigationList fills it in when it raises
 * ItemClick.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class RootItemClickEventArgs : System.Windows.RoutedEventArgs
    {
        public RootItem RootItem { get; set; }

        public RootItemClickEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
