using System.Windows.Threading;

namespace Sytazo.Paint.Performance
{
    /// <summary>
    /// 持续过程性能收集器
    /// </summary>
    /// <remarks>
    /// 一个匹配的过程测量，仅一次 <see cref="IPerformanceCollector.Start"/> 后可进行一次或多次 <see cref="CollectUIDelay"/>，
    /// 最后进行一次 <see cref="End"/> 以结束当前性能收集。
    /// <para>
    /// 可用于收集连续一段时间的操作过程的累计时间，
    /// 例如一段滚动操作，可以在开始滚动时调用一次 <see cref="IPerformanceCollector.Start"/>，
    /// 此后每次滚动调用一次 <see cref="CollectUIDelay"/>，在滚动结束调用 <see cref="End"/>，以得到滚动操作从开始到结束的 UI 总时长统计。
    /// </para>
    /// </remarks>
    public interface IContinuousProgressPerformanceCollector
    {
        /// <summary>
        /// Adds the UI delay measured at this dispatcher priority to the running total; call it
        /// only between Start and End.
        /// </summary>
        void CollectUIDelay(DispatcherPriority priority = DispatcherPriority.Background);
        /// <summary>
        /// Closes the measurement; call once after the last CollectUIDelay.
        /// </summary>
        void End();
    }
}
