namespace Sytazo.Paint.Inks.Hardware
{
    /// <summary>
    /// 定义电磁笔的类型
    /// </summary>
    public enum EMRMode : int
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 专用笔
        /// </summary>
        Pen = 1,

        /// <summary>
        /// 手指
        /// </summary>
        Multitouch = 2,
    }
}
