/*
 * Acts as a progress collector whose UI-delay collection and End both do nothing.
 */
using System.Windows.Threading;

namespace Sytazo.Paint.Performance
{
    internal class EmptyContinuousProgressPerformanceCollector : IContinuousProgressPerformanceCollector
    {
        public void CollectUIDelay(DispatcherPriority priority = DispatcherPriority.Background) { }

        public void End() { }
    }
}
