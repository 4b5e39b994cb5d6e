/*
 * Event data holding the list of per-device touch records for a gesture; the constructor stores
 * the given list reference, not a copy.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Gestures
{
    public class GestureEventArgs : EventArgs
    {
        public IList<DeviceEventArgs> DeviceEventArgCollection
        {
            get;
            private set;
        }

        public GestureEventArgs(IList<DeviceEventArgs> deviceEventArgsList)
        {
            DeviceEventArgCollection = deviceEventArgsList;
        }
    }
}
