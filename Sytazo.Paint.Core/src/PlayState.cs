/*
 * Gives the playback states explicit values, from Unknown at zero through Close at five.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 媒体元素的播放状态
    /// </summary>
    public enum PlayState
    {
        Unknown = 0,
        Stop = 1,
        Play = 2,
        Pause = 3,
        Open = 4,
        Close = 5
    }
}
