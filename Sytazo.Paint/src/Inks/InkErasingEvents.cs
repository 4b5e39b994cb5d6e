/*
 * Registers the three bubbling routed events for the start, completion and cancellation of ink
 * erasing, each owned by Board and tied to the matching event-args handler type. InkEraserHandler
 * raises them through Slide.RaiseEvent: the started event at the start of every erasing section,
 * the completed event once when the gesture finishes, and the canceled event on cancellation.
 * Because they bubble, a handler attached with the helper methods on an ancestor element also
 * receives events raised on slides below it. Each helper forwards directly to UIElement.AddHandler
 * with the matching event.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 整个笔墨框架层所有的路由事件集合
/// </summary>
public static class InkErasingEvents
{
    /// <summary>
    /// 橡皮擦触发擦除完成事件
    /// </summary>
    public static readonly RoutedEvent InkErasingCompleteEvent =
        EventManager.RegisterRoutedEvent("InkErasingComplete", RoutingStrategy.Bubble,
            typeof(EventHandler<InkErasingCompleteRoutedEventArgs>), typeof(Board));

    /// <summary>
    /// 橡皮擦触发中断事件
    /// </summary>
    public static readonly RoutedEvent InkErasingCanceledEvent =
        EventManager.RegisterRoutedEvent("InkErasingCanceled", RoutingStrategy.Bubble,
            typeof(EventHandler<InkErasingCanceledRoutedEventArgs>), typeof(Board));
    
    /// <summary>
    /// 橡皮擦触发开始擦除事件
    /// </summary>
    public static readonly RoutedEvent InkErasingStartedEvent =
        EventManager.RegisterRoutedEvent("InkErasingStarted", RoutingStrategy.Bubble,
            typeof(EventHandler<InkErasingStartedRoutedEventArgs>), typeof(Board));

    /* 笔墨擦除事件 */

    /// <summary>
    /// 为指定元素添加笔划开始擦除的处理程序（指定操作开始擦除动作时事件触发并执行指定操作）
    /// </summary>
    /// <param name="element"></param>
    /// <param name="handler"></param>
    public static void AddInkErasingStartedHandler(UIElement element, EventHandler<InkErasingStartedRoutedEventArgs> handler)
    {
        // Runs for every section, so one gesture made of several sections raises this event
        // several times.
        element.AddHandler(InkErasingStartedEvent, handler);
    }
    
    /// <summary>
    /// 为指定元素添加笔划擦除完成事件（指定操作擦除完成时事件触发并执行指定操作）
    /// </summary>
    /// <param name="element"></param>
    /// <param name="handler"></param>
    public static void AddInkErasingCompletedHandler(UIElement element, EventHandler<InkErasingCompleteRoutedEventArgs> handler)
    {
        // The handler receives the deleted and newly created inks as IReadOnlyList of Element.
        element.AddHandler(InkErasingCompleteEvent, handler);
    }

    /// <summary>
    /// 为指定元素添加笔划擦除中断事件（指定操作擦除中断时事件触发并执行指定操作）
    /// </summary>
    /// <param name="element"></param>
    /// <param name="handler"></param>
    public static void AddInkErasingCanceledHandler(UIElement element, EventHandler<InkErasingCanceledRoutedEventArgs> handler)
    {
        element.AddHandler(InkErasingCanceledEvent, handler);
    }
}
