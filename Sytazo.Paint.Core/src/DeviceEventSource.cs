/*
 * Turns the left-button mouse events and stylus events of one WPF input element into a single
 * DeviceDown, DeviceMove and DeviceUp stream. Each handler builds a fresh MouseDeviceEventArgs or
 * TouchDeviceEventArgs, with the position taken relative to the wrapped element. It then raises
 * the matching event with this source as sender. Subscription follows the InnerEventSource setter:
 * assigning an element detaches the old one first and then hooks the new one.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    internal class DeviceEventSource : IDeviceEventSource
    {
        private IInputElement _innerEventSource;

        public DeviceEventSource(IInputElement inputElement)
        {
            InnerEventSource = inputElement;
        }

        /// <summary>
        /// Leaves no element attached, so RegisterEvents and UnregisterEvents return without doing
        /// anything.
        /// </summary>
        public DeviceEventSource()
        {
        }

        public IInputElement InnerEventSource
        {
            get { return _innerEventSource; }
            private set
            {
                if (_innerEventSource != null)
                {
                    // This must run while the field still holds the old element, because
                    // UnregisterEvents reads InnerEventSource rather than taking a parameter.
                    UnregisterEvents();
                }
                _innerEventSource = value;
                if (_innerEventSource != null)
                {
                    RegisterEvents(_innerEventSource);
                }
            }
        }

        /// <summary>
        /// Subscribes InnerEventSource, not the argument; the setter assigns the field first, so
        /// both are the same element.
        /// </summary>
        public virtual void RegisterEvents(IInputElement inputElement)
        {
            if (InnerEventSource == null) return;
            InnerEventSource.StylusDown += OnStylusDown;
            InnerEventSource.StylusMove += OnStylusMove;
            InnerEventSource.StylusUp += OnStylusUp;
            InnerEventSource.MouseLeftButtonDown += OnMouseDown;
            InnerEventSource.MouseMove += OnMouseMove;
            InnerEventSource.MouseLeftButtonUp += OnMouseUp;
        }

        public virtual void UnregisterEvents()
        {
            if (InnerEventSource == null) return;
            InnerEventSource.StylusDown -= OnStylusDown;
            InnerEventSource.StylusMove -= OnStylusMove;
            InnerEventSource.StylusUp -= OnStylusUp;
            InnerEventSource.MouseLeftButtonDown -= OnMouseDown;
            InnerEventSource.MouseMove -= OnMouseMove;
            InnerEventSource.MouseLeftButtonUp -= OnMouseUp;
        }


        public virtual event EventHandler<DeviceEventArgs> DeviceDown;
        public virtual event EventHandler<DeviceEventArgs> DeviceMove;
        public virtual event EventHandler<DeviceEventArgs> DeviceUp;

        protected void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice; dropping them keeps
            // one pen or touch contact from being raised twice.
            if (e.StylusDevice != null)
            {
                return;
            }
            Raise(DeviceDown, GetMouseDeviceEventArgs(e));
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            Raise(DeviceMove, GetMouseDeviceEventArgs(e));
        }

        protected void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            Raise(DeviceUp, GetMouseDeviceEventArgs(e));
        }

        protected void OnStylusDown(object sender, StylusEventArgs e)
        {
            Raise(DeviceDown, GetStylusDeviceEventArgs(e));
        }

        protected void OnStylusMove(object sender, StylusEventArgs e)
        {
            Raise(DeviceMove, GetStylusDeviceEventArgs(e));
        }

        protected void OnStylusUp(object sender, StylusEventArgs e)
        {
            Raise(DeviceUp, GetStylusDeviceEventArgs(e));
        }


        /// <summary>
        /// Mouse args take the default device id, int.MinValue.
        /// </summary>
        private DeviceEventArgs GetMouseDeviceEventArgs(MouseEventArgs e)
        {
            return new MouseDeviceEventArgs(e.GetPosition(InnerEventSource), e);
        }

        private DeviceEventArgs GetStylusDeviceEventArgs(StylusEventArgs e)
        {
            // Stylus args use the stylus device's id, so separate contacts can be told apart.
            return new TouchDeviceEventArgs(e.GetPosition(InnerEventSource), e, e.StylusDevice.Id);
        }

        private void Raise<T>(EventHandler<T> eventDelegate, T e)
            where T : EventArgs
        {
            // The local copy keeps the null check and the call on the same delegate if a handler
            // is removed in between.
            EventHandler<T> temp = eventDelegate;
            if (temp != null) temp(this, e);
        }
    }
}
