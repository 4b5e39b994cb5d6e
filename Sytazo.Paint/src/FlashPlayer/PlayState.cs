namespace Sytazo.Paint.FlashPlayer
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayState
    {
        /// <summary>
        /// 关闭
        /// </summary>
        Close, Stop, Play, Pause
    }
}
