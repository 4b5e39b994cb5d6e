/*
 * Measures repeated UI-thread dispatch delays for one tagged operation and, once ended, reports
 * their average and maximum through the reporter. Each CollectUIDelay call does one of two things.
 * If no measurement is pending, it opens one and queues a dispatcher callback to close it. If one
 * is already pending, it closes that one at once and starts the next from the current time. End
 * closes any pending measurement, marks the collector finished and reports once; after that both
 * public methods throw. Calls are checked by VerifyAccess against the dispatcher the collector was
 * created on.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Sytazo.Paint.Performance;
using System.Diagnostics;
using System.Linq;

namespace Sytazo.Paint.Features.Performance {
    /// <summary>
    /// 基本的性能收集器。
    /// </summary>
    internal class ContinuousProgressPerformanceCollector :
        DispatcherObject,
        IContinuousProgressPerformanceCollector {
        private readonly IPerformanceReporter _reporter;
        private readonly string _tag;
        private readonly string? _action;
        private readonly Func<string>? _detailGenerator;
        /// <summary>
        /// Start of the measurement in progress, in Stopwatch ticks, or null when none is pending;
        /// the queued callback, the next CollectUIDelay call and End all read and clear it.
        /// </summary>
        private long? _preTimestamp;
        /// <summary>
        /// Delays in raw Stopwatch ticks (scaled by Stopwatch.Frequency), not TimeSpan ticks.
        /// </summary>
        private readonly List<long> _delayTimes = new List<long>();
        private bool _isEnded;

        /// <summary>
        /// 初始化一个 <see cref="ContinuousProgressPerformanceCollector"/> 的实例。
        /// </summary>
        /// <param name="reporter">性能数据报告者。</param>
        /// <param name="tag">当前收集点的标识。</param>
        /// <param name="action">当前操作。</param>
        /// <param name="detailGenerator">用来获取额外信息的函数方法，用来补充性能分析条目。</param>
        public ContinuousProgressPerformanceCollector(IPerformanceReporter reporter, string tag, string? action = null,
            Func<string>? detailGenerator = null) {
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
            _tag = tag ?? throw new ArgumentNullException(nameof(tag));
            _action = action;
            _detailGenerator = detailGenerator;
        }

        /// <inheritdoc />
        public void CollectUIDelay(DispatcherPriority priority = DispatcherPriority.Background) {
            if (_isEnded) {
                throw new InvalidOperationException("性能计数已经结束，请使用新的性能计数器重新统计性能。");
            }

            VerifyAccess();
            // No measurement pending: start one and let the dispatcher close it when it runs the
            // queued callback at the given priority.
            if (_preTimestamp == null) {
                // 设置一个闭包局部变量，局部变量能维持持续的时间戳
                var timestamp = Stopwatch.GetTimestamp();
                _preTimestamp = timestamp;
                // 添加一个新的 dispatcher 操作，在操作开始的时候验证时间戳。
                Dispatcher.InvokeAsync(() => {
                    // Records only if no later call replaced or cleared _preTimestamp. If
                    // CollectUIDelay ran again first, that call already recorded this delay. If
                    // End ran first, _preTimestamp is null and the comparison is false.
                    if (timestamp == _preTimestamp) {
                        // 时间戳未被其他调用更新时，记录本次延迟。
                        var delayTime = Stopwatch.GetTimestamp() - timestamp;
                        _delayTimes.Add(delayTime);
                        _preTimestamp = null;
                    }
                }, priority);
            }
            else {
                // A measurement is already pending: record the time since its start and begin the
                // next one now. Example: start at tick 1000 and a second call at tick 1500 records
                // 500. The new timestamp has no queued callback of its own; the next
                // CollectUIDelay or End closes it.
                var delayTicks = Stopwatch.GetTimestamp() - _preTimestamp.Value;
                _delayTimes.Add(delayTicks);
                _preTimestamp = Stopwatch.GetTimestamp();
            }
        }

        /// <inheritdoc />
        public void End() {
            if (_isEnded) {
                throw new InvalidOperationException("性能计数已经结束，不能重复结束。");
            }

            VerifyAccess();
            // Marked ended before reporting, so later calls throw even if reporting throws.
            _isEnded = true;
            // A pending measurement is closed at End time; its queued callback, if it runs later,
            // finds _preTimestamp null and adds nothing.
            if (_preTimestamp != null) {
                var delayTime = Stopwatch.GetTimestamp() - _preTimestamp.Value;
                _delayTimes.Add(delayTime);
                _preTimestamp = null;
            }

            statistics();

            return;

            void statistics() {
                // With no recorded delays nothing is reported at all.
                if (_delayTimes.Count == 0) {
                    return;
                }

                // 统计结果
                var averageDelay = (long) _delayTimes.Average();
                var maxDelay = _delayTimes.Max();
                _reporter.Report(new MetricsPerformanceData(_tag, _action, _detailGenerator, new Dictionary<string, long> {
                    ["average-delay"] = averageDelay,
                    ["max-delay"] = maxDelay
                }));
            }
        }
    }
}
