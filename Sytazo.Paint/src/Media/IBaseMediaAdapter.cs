using System;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 基于多媒体播放器一些基本操作的接口定义
    /// </summary>
    public interface IBaseMediaAdapter
    {
        /// <summary>
        /// 用于播放的媒体源
        /// </summary>
        Uri Source { get; set; }

        /// <summary>
        /// 播放时间总长度
        /// </summary>
        TimeSpan Duration { get; }

        /// <summary>
        /// 音量
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// 播放位置
        /// </summary>
        TimeSpan Position { get; set; }

        /// <summary>
        /// 开始播放
        /// </summary>
        void Play();

        /// <summary>
        /// 暂停播放
        /// </summary>
        void Pause();

        /// <summary>
        /// 停止播放
        /// </summary>
        void Stop();

        /// <summary>
        /// 关闭播放
        /// </summary>
        void Close();
        
        /// <summary>
        /// Raised when playback reaches the end.
        /// </summary>
        event EventHandler Ended;
        
        /// <summary>
        /// Raised once the source opens, after which Duration is meaningful.
        /// </summary>
        event EventHandler Opened;
        
        /// <summary>
        /// Raised when opening or playing the source fails.
        /// </summary>
        event EventHandler<MediaFailedEventArgs> Failed;
    }

   
}
