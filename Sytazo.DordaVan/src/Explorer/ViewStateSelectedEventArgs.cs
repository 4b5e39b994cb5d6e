/*
 * Routed event data carrying the view state picked by a click; it is set in the constructor and
 * cannot be changed afterwards.
 */
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public class ViewStateSelectedEventArgs : System.Windows.RoutedEventArgs
    {
        public ViewState NewViewState { get; }

        public ViewStateSelectedEventArgs(RoutedEvent routedEvent, object source, ViewState viewState) :
            base(routedEvent, source)
        {
            NewViewState = viewState;
        }
    }
}
