/*
 * Holds the saved playback settings of a media element, namely loop, autoplay, cross-slide
 * playback and the page after which cross-slide playback stops, and can copy them into a fresh
 * instance.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素行为相关属性保存信息。
    /// </summary>
    [SaveInfoContract("ElementBehavior", Description = "音视频播放行为")]
    public class ElementBehaviorSaveInfo : SaveInfo
    {
        /// <summary>
        /// 获取或设置播放是否为循环播放的。
        /// </summary>
        [SaveInfoMember("IsLoopPlay", Description = "是否循环播放")]
        public bool IsLoopPlay { get; set; }
        
        /// <summary>
        /// 获取或设置播放时是否为自动进入播放状态的。
        /// </summary>
        [SaveInfoMember("IsAutoPlay", Description = "是否自动播放")]
        public bool IsAutoPlay { get; set; }

        /// <summary>
        /// 获取或设置是否可以跨页面播放。
        /// </summary>
        [SaveInfoMember("IsCrossSlidePlay", Description = "是否可以跨页面播放")]
        public bool IsCrossSlidePlay { get; set; }
        
        /// <summary>
        /// 获取或设置跨页面播放的时候到第多少页之后停止，此属性仅在 IsCrossSlidePlay 为 true 时生效
        /// </summary>
        [SaveInfoMember("StopPlayPageNumber", DefaultValue = 0, Description = "跨页面播放的时候到第多少页之后停止，此属性仅在 IsCrossSlidePlay 为 true 时生效")]
        public int StopPlayPageNumber { get; set; }

        /// <summary>
        /// Copies only the four playback fields into a new object. Members inherited from SaveInfo,
        /// such as its Extensions list, are not set by this method, so the copy shares no extension
        /// entries with the source.
        /// </summary>
        public ElementBehaviorSaveInfo Clone()
        {
            return new ElementBehaviorSaveInfo
            {
                IsLoopPlay = this.IsLoopPlay,
                IsAutoPlay = this.IsAutoPlay,
                IsCrossSlidePlay = this.IsCrossSlidePlay,
                StopPlayPageNumber = this.StopPlayPageNumber
            };
        }
    }
}
