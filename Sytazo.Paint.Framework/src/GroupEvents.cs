using System.Windows;
using Sytazo.Paint.Framework.Elements;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Bubbling events registered with IGroupElement as owner type; the "...ing" events come before
    /// the change and the "...ed" ones after.
    /// </summary>
    public class GroupEvents
    {
        #region Bubbling Events

        /// <summary>
        /// Identifies the Grouping routed event.
        /// </summary>
        public static readonly RoutedEvent GroupingEvent = EventManager.RegisterRoutedEvent(
            "ElementGrouping", RoutingStrategy.Bubble, typeof(ElementGroupChangedRoutedEventHandler),
            typeof(IGroupElement));

        /// <summary>
        /// Identifies the Grouped routed event.
        /// </summary>
        public static readonly RoutedEvent GroupedEvent = EventManager.RegisterRoutedEvent(
            "ElementGrouped", RoutingStrategy.Bubble, typeof(ElementGroupChangedRoutedEventHandler),
            typeof(IGroupElement));

        /// <summary>
        /// Identifies the Ungroupping routed event.
        /// </summary>
        public static readonly RoutedEvent UngroupingEvent = EventManager.RegisterRoutedEvent(
            "ElementUngrouping", RoutingStrategy.Bubble, typeof(ElementGroupChangedRoutedEventHandler),
            typeof(IGroupElement));

        /// <summary>
        /// Identifies the Ungrouped routed event.
        /// </summary>
        public static readonly RoutedEvent UngroupedEvent = EventManager.RegisterRoutedEvent(
            "ElementUngrouped", RoutingStrategy.Bubble, typeof(ElementGroupChangedRoutedEventHandler),
            typeof(IGroupElement));

        #endregion
    }
}
