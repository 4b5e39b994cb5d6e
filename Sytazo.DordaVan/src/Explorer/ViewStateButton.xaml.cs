/*
 * Code-behind for a button that switches between two view modes. Each click handler records the
 * new ViewState, swaps which of its two inner buttons is visible, and then raises the bubbling
 * ViewClicked event with that state.
 */
using System;
using System.Windows;

namespace Sytazo.DordaVan.Explorer
{
    public partial class ViewStateButton
    {
        public static readonly RoutedEvent ViewClickedEvent = EventManager.RegisterRoutedEvent("ViewClicked", RoutingStrategy.Bubble, typeof(EventHandler<ViewStateSelectedEventArgs>), typeof(ViewStateButton));

        /// <summary>
        /// Only the click handlers change this value; before any click it holds the enum's default.
        /// </summary>
        public ViewState CurrentViewState { get; private set; }

        public event EventHandler<ViewStateSelectedEventArgs> ViewClicked
        {
            add => AddHandler(ViewClickedEvent, value);
            remove => RemoveHandler(ViewClickedEvent, value);
        }

        public ViewStateButton()
        {
            InitializeComponent();
        }

        private void ListViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // This handler picks GridView, hides GridViewButton and shows IconViewButton, so the
            // visible button then offers the other mode.
            CurrentViewState = ViewState.GridView;

            GridViewButton.Visibility = Visibility.Collapsed;
            IconViewButton.Visibility = Visibility.Visible;

            OnRaiseEvent();
        }

        private void TileViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // This handler is the mirror of the one above: it picks IconView, shows GridViewButton
            // and hides IconViewButton.
            CurrentViewState = ViewState.IconView;

            GridViewButton.Visibility = Visibility.Visible;
            IconViewButton.Visibility = Visibility.Collapsed;

            OnRaiseEvent();
        }

        private void OnRaiseEvent()
        {
            // The state is passed into the args when the event is raised, so each handler sees the
            // value chosen by this click.
            var eventArgs = new ViewStateSelectedEventArgs(ViewClickedEvent, this, CurrentViewState);
            RaiseEvent(eventArgs);
        }
    }
}
