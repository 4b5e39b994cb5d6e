namespace Sytazo.Paint
{
    /// <summary>
    /// 适配模式
    /// </summary>
    public enum FittingMode
    {
        /// <summary>
        /// 原像素尺寸
        /// </summary>
        Manual,
        /// <summary>
        /// 调整以填充
        /// </summary>
        ResizeFit,
        /// <summary>
        /// 自动适配
        /// </summary>
        AutoFit,

        /// <summary>
        /// 默认自动模式
        /// </summary>
        Default = AutoFit
    }
}
