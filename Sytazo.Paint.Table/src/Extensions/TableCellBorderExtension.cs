/*
 * Registers a bubbling routed event that a TableCell raises and that handlers attached to a
 * TableElement receive as the event passes up the element tree, so a table can respond when a cell
 * asks for its borders to be refreshed.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Table.Extensions
{
    static class TableCellBorderExtension
    {
        public static readonly RoutedEvent RefreshTableCellBorderEvent = EventManager.RegisterRoutedEvent("RefreshTableCellBorder",
        RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(TableCellBorderExtension));

        public static void AddRefreshTableCellBorderHandler(
            TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.AddHandler(RefreshTableCellBorderEvent, handler);
        }

        public static void RemoveRefreshTableCellBorderHandler
            (TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.RemoveHandler(RefreshTableCellBorderEvent, handler);
        }

        /// <summary>
        /// The cell is also passed as the source, so handlers can read it from
        /// RoutedEventArgs.Source to tell which cell raised the event.
        /// </summary>
        public static void RaiseRefreshTableCellBorderEvent(TableCell element)
        {
            element.RaiseEvent(new RoutedEventArgs(RefreshTableCellBorderEvent, element));
        }
    }
}
