namespace Sytazo.Paint.Inks.Hardware
{
    /// <summary>
    /// 定义输入设备类型
    /// </summary>
    public enum InputDevice
    {
        /// <summary>
        /// 专用笔A
        /// </summary>
        PenA = 0,

        /// <summary>
        /// 专用笔B
        /// </summary>
        PenB = 1,

        /// <summary>
        /// 触摸
        /// </summary>
        Touch = 2,

        /// <summary>
        /// 其它
        /// </summary>
        Other = 3,
    }
}
