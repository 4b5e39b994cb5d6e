/*
 * DeviceEventSource variant that listens to the tunneling Preview mouse and stylus events, so
 * device events are raised before the element's bubbling handlers run. The inherited handlers are
 * reused, so promoted mouse events are still dropped.
 */
using System.Windows;

namespace Sytazo.Paint
{
    class PreviewDeviceEventSource : DeviceEventSource
    {
        /// <summary>
        /// The base constructor sets InnerEventSource, and that setter calls the virtual
        /// RegisterEvents, which dispatches to this override. As a result, only the Preview events
        /// get hooked.
        /// </summary>
        public PreviewDeviceEventSource(IInputElement inputElement) : base(inputElement) { }

        public sealed override void RegisterEvents(IInputElement inputElement)
        {
            if (InnerEventSource == null)
            {
                return;
            }

            InnerEventSource.PreviewMouseLeftButtonDown += OnMouseDown;
            InnerEventSource.PreviewMouseMove += OnMouseMove;
            InnerEventSource.PreviewMouseLeftButtonUp += OnMouseUp;

            InnerEventSource.PreviewStylusDown += OnStylusDown;
            InnerEventSource.PreviewStylusMove += OnStylusMove;
            InnerEventSource.PreviewStylusUp += OnStylusUp;
        }

        public sealed override void UnregisterEvents()
        {
            if (InnerEventSource == null)
            {
                return;
            }

            // Must detach exactly the six Preview events attached in RegisterEvents.
            InnerEventSource.PreviewMouseLeftButtonDown -= OnMouseDown;
            InnerEventSource.PreviewMouseMove -= OnMouseMove;
            InnerEventSource.PreviewMouseLeftButtonUp -= OnMouseUp;

            InnerEventSource.PreviewStylusDown -= OnStylusDown;
            InnerEventSource.PreviewStylusMove -= OnStylusMove;
            InnerEventSource.PreviewStylusUp -= OnStylusUp;
        }
    }
}
