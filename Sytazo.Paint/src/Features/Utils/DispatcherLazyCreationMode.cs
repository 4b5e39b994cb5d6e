namespace Sytazo.Paint.Features.Utils
{
    /// <summary>
    /// 延迟创建 <see cref="Dispatcher"/> 的模式。
    /// </summary>
    public enum DispatcherLazyCreationMode
    {
        /// <summary>
        /// 获取 <see cref="Dispatcher"/> 对象时，仅允许被调用的线程获取。
        /// </summary>
        CurrentThreadOnly,

        /// <summary>
        /// 无限制。
        /// </summary>
        None
    }
}
