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
