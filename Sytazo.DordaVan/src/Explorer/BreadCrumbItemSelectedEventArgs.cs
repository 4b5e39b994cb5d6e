/*
 * Routed event data that carries a chosen BreadCrumbItem; the constructor leaves it unset, so
 * whoever raises the event must assign it.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class BreadCrumbItemSelectedEventArgs : System.Windows.RoutedEventArgs
    {
        public BreadCrumbItem BreadCrumbItem { get; set; }

        public BreadCrumbItemSelectedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
