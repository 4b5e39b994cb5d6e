/*
 * Carries one performance record: a required tag, an action, a metric table, and a detail text
 * that is produced only when first read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Sytazo.Paint.Performance
{
    public class MetricsPerformanceData : IPerformanceData
    {
        private readonly string tag;
        private readonly string action;
        private readonly IReadOnlyDictionary<string, long> metrics;
        private readonly Func<string> detailGenerator;
        private string detail;

        public MetricsPerformanceData(
            string tag,
            string? action,
            Func<string>? detailGenerator,
            IReadOnlyDictionary<string, long>? metrics
        )
        {
            this.tag = tag ?? throw new ArgumentNullException(nameof(tag));
            // A missing action or detail generator becomes an empty string, or a generator that
            // returns one, so a record built without them reads as empty text.
            this.action = action ?? string.Empty;
            this.detailGenerator = detailGenerator ?? NoDetailGenerator;
            // Metrics are stored as given; a missing dictionary is replaced by an empty one.
            this.metrics = metrics ?? new Dictionary<string, long>();
        }

        public string Tag => tag;

        public string Action => action;
        private static readonly Func<string> NoDetailGenerator = () => string.Empty;
        /// <summary>
        /// Hidden from debugger views, so inspecting the object does not run the generator.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string Detail => detail ??= detailGenerator.Invoke();
        public IReadOnlyDictionary<string, long> Metrics => metrics;
    }
}
