/*
 * Args for the erase-started routed event; they add no data, and both constructors forward the
 * routed event and optional source to ErasingRoutedEventArgs.
 */
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除已启动事件
    /// </summary>
    public class ErasingStartedRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingStartedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ErasingStartedRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
