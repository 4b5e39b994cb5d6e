/*
 * Starts a performance collection for an element operation, with the operated elements as its
 * detail. It takes a first UI-delay sample at Background priority before handing the collector
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

using static System.Windows.Threading.DispatcherPriority;

namespace Sytazo.Paint.Performance
{
    public static class PerformanceCollectorExtensions
    {
        public static IContinuousProgressPerformanceCollector StartElementOperations(
            this IPerformanceCollector collector, string tag, string action,
            IEnumerable<Element> operatingElements, Slide? slide = null
        )
        {
            // Without a slide, the first element's slide is used. An empty sequence throws from
            // First, and an element on no slide throws ArgumentException.
            slide ??= Slide.GetSlide(operatingElements.First()) ?? throw new ArgumentException("操作的元素不在任何 Slide 上");

            IContinuousProgressPerformanceCollector psc = collector.Start(
                tag,
                action,
                new OperatingElementsPerformanceBag(slide, operatingElements)
            );
            psc.CollectUIDelay(Background);
            return psc;
        }
    }
}
