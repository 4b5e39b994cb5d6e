/*
 * Args for the canceled and completed erase routed events. Neither adds data beyond
 * ErasingRoutedEventArgs, so handlers tell the stages apart by type or by RoutedEvent.
 */
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除取消事件类
    /// </summary>
    public class ErasingCanceledRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingCanceledRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ErasingCanceledRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    /// <summary>
    /// 擦除完成事件类
    /// </summary>
    public class ErasingCompletedRoutedEventArgs : ErasingRoutedEventArgs
    {
        /// <summary>
        /// Used for ErasingEvents.ErasingCompletedEvent, whose handlers must accept this type.
        /// </summary>
        public ErasingCompletedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ErasingCompletedRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
