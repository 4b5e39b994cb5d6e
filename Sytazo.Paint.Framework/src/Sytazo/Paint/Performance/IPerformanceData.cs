/*
 * A performance record with a tag, an optional action and detail, and named integer metrics in a
 * read-only dictionary.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Performance
{
    /// <summary>
    /// 性能数据
    /// </summary>
    public interface IPerformanceData
    {
        /// <summary>
        /// 标签
        /// </summary>
        string Tag { get; }
        string? Action { get; }
        string? Detail { get; }
        IReadOnlyDictionary<string, long> Metrics { get; }
    }
}
