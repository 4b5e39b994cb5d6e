/*
 * Binds to a UIElement through RegisterEvents and unbinds through UnregisterEvents. The
 * per-contact events for capture, move, release and release of all devices carry DeviceEventArgs.
 * The manipulation events for started, delta and finished carry MultitouchEventArgs.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 定义多触点事件，用以向黑板系统提供多触点事件信息。
    /// </summary>
    public interface IMultitouchEventSource
    {
        void RegisterEvents(UIElement inputElement);
        void UnregisterEvents();

        event EventHandler<DeviceEventArgs> TouchCaptured;
        event EventHandler<DeviceEventArgs> TouchMoved;
        event EventHandler<DeviceEventArgs> TouchRealeased;
        event EventHandler<DeviceEventArgs> AllDevicesReleased;

        event EventHandler<MultitouchEventArgs> MultitouchManipulationStarted;
        event EventHandler<MultitouchEventArgs> MultitouchManipulationDelta;
        event EventHandler<MultitouchEventArgs> MultitouchManipulationFinished;
    }
}
