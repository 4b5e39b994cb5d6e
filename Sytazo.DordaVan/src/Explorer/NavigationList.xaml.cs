/*
 * Code-behind for a list of root items. A left mouse press on an item becomes a bubbling ItemClick
 * routed event that carries that RootItem, and arrow keys pressed on items are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.DordaVan.Explorer
{
    public partial class NavigationList
    {
        /// <summary>
        /// Registered once for the type; because the event bubbles, ancestors can listen for clicks
        /// from any NavigationList below them.
        /// </summary>
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent("ItemClick", RoutingStrategy.Bubble, typeof (EventHandler<RootItemClickEventArgs>), typeof (NavigationList));

        public event EventHandler<RootItemClickEventArgs> ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        public NavigationList()
        {
            InitializeComponent();
        }

        private void Item_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only items whose content is a RootItem raise the event; the cast throws if the
            // sender is not a ListBoxItem.
            if (((System.Windows.Controls.ListBoxItem) sender).Content is RootItem rootItem)
            {
                RaiseItemClick(rootItem);
            }
        }

        private void Item_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the arrow keys handled keeps them from reaching handlers further up that
            // skip handled events.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        private void RaiseItemClick(RootItem rootItem)
        {
            // The list itself is the source, and the clicked RootItem rides along in the args.
            RootItemClickEventArgs eventArgs = new RootItemClickEventArgs(ItemClickEvent, this)
            {
                RootItem = rootItem
            };
            RaiseEvent(eventArgs);
        }
    }
}
