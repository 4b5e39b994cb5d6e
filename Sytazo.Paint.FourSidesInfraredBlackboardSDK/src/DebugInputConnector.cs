/*
 * Lets debug code inject touches into the most recently constructed MCUConnector. Only a weak
 * reference is held, so FakeInput does nothing once that connector has been collected.
 */
using System;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public static class DebugInputConnector
    {
        private static WeakReference<MCUConnector> _mcuConnector;
        internal static void Add(MCUConnector mcuConnector)
        {
            _mcuConnector = new WeakReference<MCUConnector>(mcuConnector);
        }

        public static void FakeInput(TouchEventArgs e)
        {
            if (_mcuConnector != null && _mcuConnector.TryGetTarget(out var mc))
            {
                mc?.FakeInput(e);
            }
        }
    }
}
