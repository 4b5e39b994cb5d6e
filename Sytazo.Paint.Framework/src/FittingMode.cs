namespace Sytazo.Paint.Framework
{
    public enum FittingMode
    {
        /// <summary>
        /// 手动调整配置和状态
        /// </summary>
        Manual = 0,

        /// <summary>
        /// 自由比例缩放
        /// </summary>
        ResizeFit = 1,

        /// <summary>
        /// 自动布局，这意味着它也是对内容调整的，但是始终保持比例
        /// </summary>
        AutoFit = 2,

        /// <summary>
        /// An alias of AutoFit (value 2), not a separate mode. Stretch still takes 3.
        /// </summary>
        Default = AutoFit,

        /// <summary>
        /// 拉伸
        /// </summary>
        Stretch = 3,
    }
}
