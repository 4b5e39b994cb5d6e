namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 多帧图片
/// </summary>
public interface IMultiFrameImage
{
    /// <summary>
    /// 开始播放
    /// </summary>
    void Play();

    /// <summary>
    /// 结束播放
    /// </summary>
    void Stop();
}
