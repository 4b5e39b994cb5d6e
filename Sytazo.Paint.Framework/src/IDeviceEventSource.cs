/*
 * Raises device down, move and up events once RegisterEvents binds it to a WPF input element.
 * UnregisterEvents takes no element.
 */
using System;
using System.Windows;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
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
