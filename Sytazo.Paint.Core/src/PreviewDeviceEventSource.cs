/*
 * A device source that listens to the tunneling Preview mouse and stylus events instead of the
 * bubbling ones, so it sees input before the bubbling events are raised.
 */
using System.Windows;

namespace Sytazo.Paint
{
    internal class PreviewDeviceEventSource : DeviceEventSource
    {
        public PreviewDeviceEventSource(IInputElement inputElement)
            : base(inputElement)
        {
        }

        /// <summary>
        /// The base constructor's setter calls this override, so only the preview events are
        /// hooked; sealing stops further subclasses from changing the pair.
        /// </summary>
        public sealed override void RegisterEvents(IInputElement inputElement)
        {
            if (InnerEventSource == null) return;
            InnerEventSource.PreviewMouseLeftButtonDown += OnMouseDown;
            InnerEventSource.PreviewMouseMove += OnMouseMove;
            InnerEventSource.PreviewMouseLeftButtonUp += OnMouseUp;
            InnerEventSource.PreviewStylusDown += OnStylusDown;
            InnerEventSource.PreviewStylusMove += OnStylusMove;
            InnerEventSource.PreviewStylusUp += OnStylusUp;
        }

        /// <summary>
        /// Must remove exactly the events that RegisterEvents added.
        /// </summary>
        public sealed override void UnregisterEvents()
        {
            if (InnerEventSource == null) return;
            InnerEventSource.PreviewMouseLeftButtonDown -= OnMouseDown;
            InnerEventSource.PreviewMouseMove -= OnMouseMove;
            InnerEventSource.PreviewMouseLeftButtonUp -= OnMouseUp;
            InnerEventSource.PreviewStylusDown -= OnStylusDown;
            InnerEventSource.PreviewStylusMove -= OnStylusMove;
            InnerEventSource.PreviewStylusUp -= OnStylusUp;
        }
    }
}
