/*
 * Performance collector that records nothing, although Start still rejects a null tag.
 */
using System;
using System.Windows.Threading;

namespace Sytazo.Paint.Performance
{
    internal class EmptyPerformanceCollector : IPerformanceCollector
    {
        public IContinuousProgressPerformanceCollector Start(string tag, string action = null, Func<string> detailGenerator = null)
        {
            if (tag == null) throw new ArgumentNullException(nameof(tag));
            // Each call returns a fresh no-op progress collector, so callers can still invoke
            // CollectUIDelay and End on it.
            return new EmptyContinuousProgressPerformanceCollector();
        }

        public void CollectUIDelay(string tag, string action = null, Func<string> detailGenerator = null, DispatcherPriority priority = DispatcherPriority.Background) { }
    }
}
