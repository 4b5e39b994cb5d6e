/*
 * Adapts the WPF mouse and stylus events of one input element into the three device events of
 * IDeviceEventSource. Setting InnerEventSource (done only in the constructor) unhooks the handlers
 * from any earlier element before hooking the new one. Mouse handlers drop events that carry a
 * StylusDevice, so stylus input promoted to mouse input is not raised twice. Stylus handlers raise
 * TouchDeviceEventArgs with the stylus id, and mouse handlers raise MouseDeviceEventArgs.
 * Positions are taken relative to the inner element.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Sytazo.Paint
{
    class DeviceEventSource : IDeviceEventSource
    {
        private IInputElement _innerEventSource;

        public DeviceEventSource(IInputElement inputElement)
        {
            InnerEventSource = inputElement;
        }

        public DeviceEventSource() { }

        public IInputElement InnerEventSource
        {
            get { return _innerEventSource; }
            private set
            {
                // Unhooking first keeps the old element from holding on to these handlers after
                // the replacement.
                if (_innerEventSource != null)
                {
                    UnregisterEvents();
                }

                _innerEventSource = value;

                if (_innerEventSource != null)
                {
                    RegisterEvents(_innerEventSource);
                }
            }
        }

        public virtual void RegisterEvents(IInputElement inputElement)
        {
            // The argument is not used; handlers are always attached to InnerEventSource.
            if (InnerEventSource == null)
            {
                return;
            }

            InnerEventSource.StylusDown += OnStylusDown;
            InnerEventSource.StylusMove += OnStylusMove;
            InnerEventSource.StylusUp += OnStylusUp;

            InnerEventSource.MouseLeftButtonDown += OnMouseDown;
            InnerEventSource.MouseMove += OnMouseMove;
            InnerEventSource.MouseLeftButtonUp += OnMouseUp;
        }

        public virtual void UnregisterEvents()
        {
            if (InnerEventSource == null)
            {
                return;
            }

            InnerEventSource.StylusDown -= OnStylusDown;
            InnerEventSource.StylusMove -= OnStylusMove;
            InnerEventSource.StylusUp -= OnStylusUp;

            InnerEventSource.MouseLeftButtonDown -= OnMouseDown;
            InnerEventSource.MouseMove -= OnMouseMove;
            InnerEventSource.MouseLeftButtonUp -= OnMouseUp;
        }

        public event EventHandler<DeviceEventArgs> DeviceDown;

        public event EventHandler<DeviceEventArgs> DeviceMove;

        public event EventHandler<DeviceEventArgs> DeviceUp;

        protected void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse event with a StylusDevice is promoted from stylus input, which OnStylusDown
            // already raised.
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

        private DeviceEventArgs GetMouseDeviceEventArgs(MouseEventArgs e)
        {
            // Each event builds fresh arguments, so the trace in each one only holds that event's
            // position.
            return new MouseDeviceEventArgs(e.GetPosition(InnerEventSource), e);
        }

        private DeviceEventArgs GetStylusDeviceEventArgs(StylusEventArgs e)
        {
            return new TouchDeviceEventArgs(e.GetPosition(InnerEventSource), e, e.StylusDevice.Id);
        }

        private void Raise<T>(EventHandler<T> eventDelegate, T e) where T : EventArgs
        {
            // With no subscribers, nothing is raised.
            eventDelegate?.Invoke(this, e);
        }
    }
}
