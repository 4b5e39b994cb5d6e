using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Images;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示媒体元素的接口
    /// </summary>
    public interface IMedia : IElement
    {
        /// <summary>
        /// 媒体是否静音
        /// </summary>
        bool Mute { get; set; }

        /// <summary>
        /// 音量
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// 播放状态
        /// </summary>
        PlayState PlayState { get; }

        /// <summary>
        /// 媒体的详细信息
        /// </summary>
        MediaDetail Details { get; }

        /// <summary>
        /// Current playback position; it can be set to seek.
        /// </summary>
        TimeSpan Position { get; set; }

        /// <summary>
        /// 音频的图片
        /// </summary>
        Picture AudioPicture { get; set; }

        /// <summary>
        /// 视频的图片
        /// </summary>
        BitmapImage VideoPicture { get; set; }

        /// <summary>
        /// 加载中的图片
        /// </summary>
        GifImage LoadingImage { get; set; }

        /// <summary>
        /// 查看媒体文件失败的图片
        /// </summary>
        Picture FailedPicture { get; set; }

        #region 播控方法

        /// <summary>
        /// Playback control; PlayState reports the state that results.
        /// </summary>
        void Play();
        void Pause();
        void Stop();
        /// <summary>
        /// Dispose and Close are separate members; each implementation decides how they differ.
        /// </summary>
        void Dispose();
        void Close();

        #endregion

        /// <summary>
        /// 媒体播放结束
        /// </summary>
        event RoutedEventHandler Ended;
        /// <summary>
        /// 媒体开始播放
        /// </summary>
        event RoutedEventHandler Opened;
        /// <summary>
        /// 媒体错误
        /// </summary>
        event RoutedEventHandler Failed;
        /// <summary>
        /// 媒体改变
        /// </summary>
        event EventHandler<TransformedEventArgs> Tranformed;
    }
}
