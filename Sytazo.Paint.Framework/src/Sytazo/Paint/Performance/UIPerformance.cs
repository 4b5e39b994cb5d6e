/*
 * Attaches an inherited performance collector to elements. A no-op collector is substituted
 * wherever null would otherwise be stored or read, so the getter never returns null.
 */
using System.Windows;

namespace Sytazo.Paint.Performance
{
    public class UIPerformance
    {
        public static readonly DependencyProperty PerformanceCollectorProperty =
            DependencyProperty.RegisterAttached("PerformanceCollector", typeof(IPerformanceCollector), typeof(UIPerformance),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetPerformanceCollector(DependencyObject element, IPerformanceCollector value)
        {
            // Null becomes a no-op collector, which this element's descendants then inherit
            // instead of an ancestor's collector.
            value ??= new EmptyPerformanceCollector();
            element.SetValue(PerformanceCollectorProperty, value);
        }

        public static IPerformanceCollector GetPerformanceCollector(DependencyObject element)
        {
            IPerformanceCollector? collector = (IPerformanceCollector?)element.GetValue(PerformanceCollectorProperty);
            if (collector == null)
            {
                collector = new EmptyPerformanceCollector();
                // The fallback is stored as a local value on this element, so later reads reuse it
                // and the element's descendants inherit it.
                element.SetValue(PerformanceCollectorProperty, collector);
            }

            return collector;
        }
    }
}
