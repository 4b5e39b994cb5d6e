namespace Sytazo.Paint;
/// <summary>
/// 播放的视频从界面中删除的行为
/// </summary>
public enum MediaUnloadedBehavior
{
    /// <summary>
    /// 关闭
    /// </summary>
    Close = 0,
    /// <summary>
    /// 手动
    /// </summary>
    Manual = 1,
}
