/*
 * Describes the stored form of audio and video elements. The abstract base keeps what both kinds
 * share: a display name, a required source URI, the total duration, clip start and end times, the
 * volume, and the time points where dragging the element splits the media. Audio adds a hidden
 * flag. Video adds its natural width, height and rotation, plus whether that rotation has been
 * adapted. Duration and the natural width and height are marked IsRuntime = true, while the other
 * members are not.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    using Standard = Sytazo.Storage.Standard;

    #region 音视频相关

    /// <summary>
    /// 音视频共同属性所提供的存储信息
    /// </summary>
    public abstract class MediaSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// Runs for every audio and video record, so each new instance starts with Volume at 0.5
        /// rather than the double default of 0. The Volume member attribute sets no DefaultValue,
        /// so this assignment is where the 0.5 comes from.
        /// </summary>
        protected MediaSaveInfo()
        {
            Volume = 0.5;
        }

        /// <summary>
        /// 媒体文件的名字
        /// </summary>
        [SaveInfoMember("MediaName")]
        public string MediaName { get; set; }

        /// <summary>
        /// 音视频的路径
        /// </summary>
        [SaveInfoMember("Source", IsRequired = true)]
        public Standard.Uri Source { get; set; }

        /// <summary>
        /// 音视频的总播放时长
        /// </summary>
        [SaveInfoMember(nameof(Duration), IsRuntime = true)]
        public Standard.TimeSpan Duration { get; set; }

        /// <summary>
        /// 音视频的裁剪开始时间
        /// </summary>
        [SaveInfoMember(nameof(ClipStart))]
        public Standard.TimeSpan ClipStart { get; set; }

        /// <summary>
        /// 音视频的裁剪终止时间
        /// </summary>
        [SaveInfoMember(nameof(ClipEnd))]
        public Standard.TimeSpan ClipEnd { get; set; }

        /// <summary>
        /// 音视频的音量
        /// </summary>
        [SaveInfoMember(nameof(Volume))]
        public double Volume { get; set; }

        /// <summary>
        /// 拖动音视频元素时，自动分割视频点处的时间点
        /// </summary>
        [SaveInfoMember(nameof(PlayPoints))]
        public Standard.TimeSpanArray PlayPoints { get; set; }
    }

    /// <summary>
    /// 音频专用的存储信息。
    /// </summary>
    [SaveInfoContract("Audio", Description = "音频")]
    public class AudioSaveInfo : MediaSaveInfo
    {
        /// <summary>
        /// 是否隐藏Audio元素
        /// </summary>
        [SaveInfoMember("IsHidden", IsRuntime = false, Description = "是否隐藏Audio元素")]
        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// 视频专用的存储信息。
    /// </summary>
    [SaveInfoContract("Video", Description = "视频")]
    public class VideoSaveInfo : MediaSaveInfo
    {
        /// <summary>
        /// 视频原生宽度
        /// </summary>
        [SaveInfoMember("NaturalVideoWidth", IsRuntime = true)]
        public int NaturalVideoWidth { get; set; }

        /// <summary>
        /// 视频原生高度
        /// </summary>
        [SaveInfoMember("NaturalVideoHeight", IsRuntime = true)]
        public int NaturalVideoHeight { get; set; }

        /// <summary>
        /// 视频原生旋转角度
        /// </summary>
        [SaveInfoMember("NaturalVideoRotation", Description = "视频原生旋转角度")]
        public int NaturalVideoRotation { get; set; }

        /// <summary>
        /// 是否适配了视频原生旋转角度
        /// </summary>
        [SaveInfoMember("NaturalVideoRotationAdapted", Description = "是否适配了视频原生旋转角度")]
        public bool NaturalVideoRotationAdapted { get; set; }
    }

    #endregion 音视频相关
}
