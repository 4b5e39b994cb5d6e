namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 对擦手势触控信息来源
    /// </summary>
    public enum EraserGestureTouchInfoSource
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,
        /// <summary>
        /// TouchSDK 优先
        /// </summary>
        TouchSDKFirst,
        /// <summary>
        /// WpfTouchPoint 优先
        /// </summary>
        WpfTouchPointFirst,
    }
}
