namespace Sytazo.Paint;

/// <summary>
/// 视频加载到界面中的行为
/// </summary>
public enum MediaLoadedBehavior
{
    /// <summary>
    /// 关闭，进入到视频封面状态
    /// </summary>
    Close = 0,
    /// <summary>
    /// 继续播放
    /// </summary>
    Play = 1,
}
