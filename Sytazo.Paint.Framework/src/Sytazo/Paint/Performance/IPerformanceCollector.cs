using System;
using System.Windows.Threading;

namespace Sytazo.Paint.Performance
{
    /// <summary>
    /// 性能收集
    /// </summary>
    /// <remarks>
    /// 使用多线程可能导致结果偏差
    /// </remarks>
    public interface IPerformanceCollector
    {
        /// <summary>
        /// 开始一次持续过程的性能收集
        /// </summary>
        /// <remarks>该方法与 <see cref="CollectUIDelay"/> 方法不能混用的</remarks>
        IContinuousProgressPerformanceCollector Start(string tag, string? action = null, Func<string>? detailGenerator = null);
        /// <summary>
        /// Measures one UI delay for a single action; do not mix with a Start session. The detail
        /// text is produced lazily by the generator.
        /// </summary>
        void CollectUIDelay(string tag, string? action = null, Func<string>? detailGenerator = null, DispatcherPriority priority = DispatcherPriority.Background);
    }
}
