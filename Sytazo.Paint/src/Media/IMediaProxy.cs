using System;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 媒体适配器代理
    /// </summary>
    public interface IMediaProxy
    {
        /// <summary>
        /// 获取 <see cref="IMediaAdapter"/> 实例化类对象
        /// </summary>
        /// <returns>返回 <see cref="IMediaAdapter"/> 实例</returns>
        IMediaAdapter GetMediaAdapter();

        /// <summary>
        /// 获取 <see cref="IMediaAdapter"/> 实例 并设置视频引擎解码库
        /// </summary>
        /// <param name="useVmr9">默认加载的视频引擎解码库</param>
        IMediaAdapter GetMediaAdapter(Uri file, bool useVmr9);

        /// <summary>
        /// 获取 <see cref="IAudioMediaAdapter"/> 实现类对象
        /// </summary>
        IAudioMediaAdapter GetAudioMediaAdapter();

    }
}
