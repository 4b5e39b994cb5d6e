namespace Sytazo.Paint.Media;

/// <summary>
/// 播放状态
/// </summary>
public enum PlayState
{
    /// <summary>
    /// 播放器已经关闭了
    /// </summary>
    Close = 0,

    /// <summary>
    /// 播放器已经打开了
    /// </summary>
    Open,

    /// <summary>
    /// 播放器正在播放
    /// </summary>
    Playing,

    /// <summary>
    /// 播放器暂停了
    /// </summary>
    Pausing,
}
