namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 音频播放器：只播放声音，没有画面。
    /// </summary>
    public interface IAudioMediaAdapter : IBaseMediaAdapter
    {
    }
}
