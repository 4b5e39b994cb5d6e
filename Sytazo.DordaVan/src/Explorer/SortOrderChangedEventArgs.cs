/*
 * Routed event data carrying a list of SortDescription entries for a sort-order change; the raiser
 * assigns the list after construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class SortOrderChangedEventArgs : System.Windows.RoutedEventArgs
    {
        public List<SortDescription> SortDescriptions { get; set; }

        public SortOrderChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
