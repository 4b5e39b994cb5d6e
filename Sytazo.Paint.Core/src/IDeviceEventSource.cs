/*
 * Binds to an input element through RegisterEvents and unbinds through UnregisterEvents. It raises
 * down, move and up events that carry DeviceEventArgs.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    public interface IDeviceEventSource
    {
        void RegisterEvents(IInputElement inputElement);
        void UnregisterEvents();

        event EventHandler<DeviceEventArgs> DeviceDown;
        event EventHandler<DeviceEventArgs> DeviceMove;
        event EventHandler<DeviceEventArgs> DeviceUp;
    }
}
