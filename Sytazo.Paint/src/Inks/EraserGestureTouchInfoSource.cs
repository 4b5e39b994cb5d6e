namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 橡皮擦手势触摸点信息来源
    /// </summary>
    public enum EraserGestureTouchInfoSource
    {
        /// <summary>
        /// 未知的
        /// </summary>
        None = 0,

        /// <summary>
        /// 触摸SDK优先
        /// </summary>
        TouchSdkFirst = 1,

        /// <summary>
        /// Wpf触摸点优先
        /// </summary>
        WpfTouchPointFirst = 2
    }
}
