/*
 * Base for classes that react to device down, move and up input. A subclass overrides the three
 * virtual handlers and calls RegisterDeviceEvents with an element. The GetDeviceEventSource
 * factory decides which source wraps that element.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    public abstract class DeviceEventsHandler
    {
        /// <summary>
        /// Must be assigned before RegisterDeviceEvents is called, because it is invoked without a
        /// null check.
        /// </summary>
        protected Func<IInputElement, IDeviceEventSource> GetDeviceEventSource;
        private IDeviceEventSource _deviceEventSource;

        protected virtual void DeviceEventSourceDeviceUp(object sender, DeviceEventArgs e)
        {
        }

        protected virtual void DeviceEventSourceDeviceMove(object sender, DeviceEventArgs e)
        {
        }

        protected virtual void DeviceEventSourceDeviceDown(object sender, DeviceEventArgs e)
        {
        }

        protected void RegisterDeviceEvents(IInputElement element)
        {
            if (_deviceEventSource != null)
            {
                // Detaches the previous source from its element before a new source is built.
                _deviceEventSource.UnregisterEvents();
            }
            _deviceEventSource = GetDeviceEventSource(element);
            _deviceEventSource.DeviceDown += DeviceEventSourceDeviceDown;
            _deviceEventSource.DeviceMove += DeviceEventSourceDeviceMove;
            _deviceEventSource.DeviceUp += DeviceEventSourceDeviceUp;
        }


        /// <summary>
        /// Removes these handlers and detaches the source from its element.
        /// </summary>
        protected void UnregisterDeviceEvents()
        {
            if (_deviceEventSource == null) return;
            _deviceEventSource.DeviceDown -= DeviceEventSourceDeviceDown;
            _deviceEventSource.DeviceMove -= DeviceEventSourceDeviceMove;
            _deviceEventSource.DeviceUp -= DeviceEventSourceDeviceUp;
            _deviceEventSource.UnregisterEvents();
            // Clearing the field makes a repeated call return early.
            _deviceEventSource = null;
        }
    }
}
