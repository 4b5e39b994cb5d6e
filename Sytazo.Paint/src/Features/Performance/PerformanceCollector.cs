/*
 * Hands out continuous collectors and takes single UI-delay samples; everything reports through
 * the one reporter given to the constructor. Start creates an independent collector on each call.
 * CollectUIDelay times how long the calling thread's dispatcher takes to run a queued callback and
 * reports that as a "delay" metric.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using Sytazo.Paint.Performance;

namespace Sytazo.Paint.Features.Performance {
    /// <summary>
    /// 性能收集器。
    /// </summary>
    public class PerformanceCollector : IPerformanceCollector {
        private readonly IPerformanceReporter _reporter;

        /// <summary>
        /// 初始化一个 <see cref="PerformanceCollector"/> 的实例。
        /// </summary>
        /// <param name="reporter">使用的报告者。</param>
        public PerformanceCollector(IPerformanceReporter reporter) {
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
        }

        /// <inheritdoc />
        public IContinuousProgressPerformanceCollector Start(string tag, string? action = null,
            Func<string>? detailGenerator = null) {
            // The new collector is a DispatcherObject, so it is bound to the dispatcher of the
            // thread that calls Start.
            return new ContinuousProgressPerformanceCollector(_reporter, tag ?? throw new ArgumentNullException(nameof(tag)), action, detailGenerator);
        }

        /// <inheritdoc />
        public void CollectUIDelay(string tag, string? action = null, Func<string>? detailGenerator = null,
            DispatcherPriority priority = DispatcherPriority.Background) {
            // 使用系统的时钟
            var stopwatch = Stopwatch.StartNew();
            // CurrentDispatcher belongs to the calling thread, and a sample is reported only if
            // that dispatcher actually processes its queue.
            Dispatcher.CurrentDispatcher.InvokeAsync(() => {
                // ElapsedTicks are Stopwatch ticks, the same unit as the continuous collector's
                // values.
                var delayTicks = stopwatch.ElapsedTicks;
                stopwatch.Stop();
                _reporter.Report(new MetricsPerformanceData(tag, action, detailGenerator, new Dictionary<string, long> {
                    ["delay"] = delayTicks
                }));
            }, priority);
        }
    }
}
