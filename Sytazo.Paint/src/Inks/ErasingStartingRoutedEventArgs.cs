/*
 * Args for the erase-starting routed event; they add no data, and both constructors forward the
 * routed event and optional source to ErasingRoutedEventArgs.
 */
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除启动事件
    /// </summary>
    public class ErasingStartingRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingStartingRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public ErasingStartingRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}
