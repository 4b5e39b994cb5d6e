/*
 * Registers four bubbling routed events owned by Board that mark erase stages: starting, started,
 * completed and canceled, each with its own args type. Helpers attach handlers to any UIElement.
 * Because the events bubble, a handler on an ancestor receives events raised on its descendants.
 * Registration happens once in static initializers, and each name must stay unique for Board
 * because EventManager rejects duplicate registrations.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public static class ErasingEvents
    {
        /// <summary>
        /// Handlers added for this event must be
        /// EventHandler&lt;ErasingStartingRoutedEventArgs&gt;, the delegate type registered here.
        /// </summary>
        public static readonly RoutedEvent ErasingStartingEvent = EventManager.RegisterRoutedEvent(
            "ErasingStarting", RoutingStrategy.Bubble, typeof(EventHandler<ErasingStartingRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingStartedEvent = EventManager.RegisterRoutedEvent(
            "ErasingStarted", RoutingStrategy.Bubble, typeof(EventHandler<ErasingStartedRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingCompletedEvent = EventManager.RegisterRoutedEvent(
            "ErasingCompleted", RoutingStrategy.Bubble, typeof(EventHandler<ErasingCompletedRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingCanceledEvent = EventManager.RegisterRoutedEvent(
            "ErasingCanceled", RoutingStrategy.Bubble, typeof(EventHandler<ErasingCanceledRoutedEventArgs>),
            typeof(Board));

        /// <summary>
        /// AddHandler is called without handledEventsToo, so the handler is skipped once an earlier
        /// element on the route marks the event handled.
        /// </summary>
        public static void AddErasingStartingHandler(UIElement element,
            EventHandler<ErasingStartingRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingStartingEvent, handler);
        }

        public static void AddErasingStartedHandler(UIElement element,
            EventHandler<ErasingStartedRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingStartedEvent, handler);
        }

        public static void AddErasingCompletedHandler(UIElement element,
            EventHandler<ErasingCompletedRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingCompletedEvent, handler);
        }

        public static void AddErasingCanceledHandler(UIElement element,
            EventHandler<ErasingCanceledRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingCanceledEvent, handler);
        }
    }
}
