using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 基于 <see cref="MediaElement"/> 播放状态
    /// </summary>
    public enum PlayState
    {
        /// <summary>
        /// 关闭
        /// </summary>
        Close,
        /// <summary>
        /// Members match the order in the other PlayState enum, so their numbers agree.
        /// </summary>
        Stop,
        Play,
        Pause,

        /// <summary>
        /// Not played yet since the media was set.
        /// </summary>
        Init
    }

    /// <summary>
    /// 定义用于显示视频和播放音频的媒体元素。
    /// 参考<seealso href="https://docs.microsoft.com/zh-cn/dotnet/api/system.windows.controls.mediaelement">MediaElement</seealso>
    /// <para>需要手动<see cref="Play"/>以及<see cref="Pause"/>和<see cref="Stop"/>操作，不支持倍速播放！</para>
    /// </summary>
    public interface IMediaAdapter : IBaseMediaAdapter
    {
        /// <summary>
        /// 获取播放载体 用于附加到控制树中
        /// </summary>
        FrameworkElement Element { get; }

        /// <summary>
        /// 媒体的固有宽度（以像素为单位）
        /// </summary>
        int NaturalVideoWidth { get; }

        /// <summary>
        /// 媒体的固有高度（以像素为单位）。
        /// </summary>
        int NaturalVideoHeight { get; }

        /// <summary>
        /// 获取或设置一个值，该值说明如何拉伸或调整视频内容以适应内容控件。
        /// </summary>
        Stretch Stretch { get; set; }

        /// <summary>
        /// Raised on each change between the PlayState values.
        /// </summary>
        event RoutedEventHandler PlayingStateChanged;

        /// <summary>
        /// 当开始渲染第一帧时
        /// </summary>
        event EventHandler StartRendered;
    }
}
