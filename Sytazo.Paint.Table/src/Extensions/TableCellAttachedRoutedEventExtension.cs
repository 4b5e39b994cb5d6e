/*
 * Registers three bubbling routed events, for adding a remark, removing a remark and refreshing a
 * cell border, and offers static helpers to attach or detach handlers on a TableElement and to
 * raise each event from a TableCell. Raising from the cell makes it the source, and the event then
 * bubbles up the element tree, so a handler on an ancestor element hears it from any cell beneath
 * it. Handlers must be detached with the same delegate instance they were attached with.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Table.Extensions
{
    class TableCellAttachedRoutedEventExtension
    {
        /// <summary>
        /// The handler type is EventHandler&lt;RoutedEventArgs&gt;, and WPF's AddHandler rejects a
        /// delegate of any other type with an ArgumentException.
        /// </summary>
        public static readonly RoutedEvent AddRemarkEvent = EventManager.RegisterRoutedEvent("AddRemarkEvent", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(RoutedEventArgs));

        public static readonly RoutedEvent RemoveRemarkEvent = EventManager.RegisterRoutedEvent("RemoveRemarkEvent", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(RoutedEventArgs));

        /// <summary>
        /// Registered under the name RefreshTableCellBorder, not the field name, so any lookup by
        /// name must use that string.
        /// </summary>
        public static readonly RoutedEvent RefreshTableCellBorderEvent = EventManager.RegisterRoutedEvent("RefreshTableCellBorder", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(RoutedEventArgs));

        /// <summary>
        /// 添加添加批注事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void AddAddRemarkHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.AddHandler(AddRemarkEvent, handler);
        }

        /// <summary>
        /// 移除添加批注事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void RemoveAddRemarkHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            // Detaching a delegate that was never attached does nothing.
            element.RemoveHandler(AddRemarkEvent, handler);
        }

        /// <summary>
        /// 触发添加批注事件
        /// </summary>
        /// <param name="element"></param>
        public static void RaiseAddRemarkEvent(TableCell element)
        {
            // Handlers can read e.Source to learn which cell raised the event, and setting Handled
            // keeps it from handlers further up that did not ask for handled events.
            element.RaiseEvent(new RoutedEventArgs(AddRemarkEvent, element));
        }

        /// <summary>
        /// 添加删除批注事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void AddRemoveRemarkHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.AddHandler(RemoveRemarkEvent, handler);
        }

        /// <summary>
        /// 移除删除批注事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void RemoveRemoveRemarkHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.RemoveHandler(RemoveRemarkEvent, handler);
        }

        /// <summary>
        /// 触发删除批注事件
        /// </summary>
        /// <param name="element"></param>
        public static void RaiseRemoveRemarkEvent(TableCell element)
        {
            element.RaiseEvent(new RoutedEventArgs(RemoveRemarkEvent, element));
        }

        /// <summary>
        /// 添加刷新表格单元格边框事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void AddRefreshTableCellBorderHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.AddHandler(RefreshTableCellBorderEvent, handler);
        }

        /// <summary>
        /// 移除刷新表格单元格边框事件
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void RemoveRefreshTableCellBorderHandler(TableElement element, EventHandler<RoutedEventArgs> handler)
        {
            element.RemoveHandler(RefreshTableCellBorderEvent, handler);
        }

        /// <summary>
        /// 触发刷新表格单元格边框事件
        /// </summary>
        /// <param name="element"></param>
        public static void RaiseRefreshTableCellBorderEvent(TableCell element)
        {
            // Each raise builds a fresh RoutedEventArgs, so Handled from an earlier raise never
            // carries over.
            element.RaiseEvent(new RoutedEventArgs(RefreshTableCellBorderEvent, element));
        }
    }
}
