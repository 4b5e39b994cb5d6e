namespace Sytazo.Paint.Performance
{
    /// <summary>
    /// 性能上报器
    /// </summary>
    /// <remarks>
    /// 单次性能数据的上报器
    /// </remarks>
    public interface IPerformanceReporter
    {
        /// <summary>
        /// Sends one performance sample.
        /// </summary>
        void Report(IPerformanceData data);
    }
}
