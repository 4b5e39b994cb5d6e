/*
 * Base for handlers that take down, move and up input from one IDeviceEventSource built for a
 * target element, routing it to three overridable methods. A derived class must assign
 * GetDeviceEventSource before calling RegisterDeviceEvents, since that call invokes it directly.
 * Only one source is held at a time.
 */
using System;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Device events handle : register device events for target.
    /// </summary>
    public abstract class DeviceEventsHandler
    {
        #region 受保护的字段

        /// <summary>
        /// Get device event source action.
        /// </summary>
        protected Func<IInputElement, IDeviceEventSource> GetDeviceEventSource;
        #endregion        

        #region 受保护的方法
        
        /// <summary>
        /// The three device handlers do nothing here; derived classes override the ones they need.
        /// </summary>
        protected virtual void DeviceEventSourceDeviceUp(object sender, DeviceEventArgs e) {
        }
        
        protected virtual void DeviceEventSourceDeviceMove(object sender, DeviceEventArgs e) {
        }
        
        protected virtual void DeviceEventSourceDeviceDown(object sender, DeviceEventArgs e) {
        }
        
        /// <summary>
        ///  Register device events for target.
        /// </summary>
        /// <param name="element">Target Element.</param>
        protected void RegisterDeviceEvents(IInputElement element) {
            // A previously registered source is told to UnregisterEvents before a new source is
            // built for the given element and subscribed.
            if (_deviceEventSource != null) {
                _deviceEventSource.UnregisterEvents();
            }
            _deviceEventSource = GetDeviceEventSource(element);
            _deviceEventSource.DeviceDown += DeviceEventSourceDeviceDown;
            _deviceEventSource.DeviceMove += DeviceEventSourceDeviceMove;
            _deviceEventSource.DeviceUp += DeviceEventSourceDeviceUp;
        }

        /// <summary>
        /// Does nothing when no source is held. Otherwise it detaches the three handlers,
        /// unregisters the source and clears it, so a later RegisterDeviceEvents starts from
        /// nothing.
        /// </summary>
        protected void UnregisterDeviceEvents() {
            if (_deviceEventSource == null) {
                return;
            }
            _deviceEventSource.DeviceDown -= DeviceEventSourceDeviceDown;
            _deviceEventSource.DeviceMove -= DeviceEventSourceDeviceMove;
            _deviceEventSource.DeviceUp -= DeviceEventSourceDeviceUp;
            _deviceEventSource.UnregisterEvents();
            _deviceEventSource = null;
        }
        #endregion
        
        #region 私有字段
        /// <summary>
        /// Device event source.
        /// </summary>
        private IDeviceEventSource _deviceEventSource;
        #endregion
    }
}
