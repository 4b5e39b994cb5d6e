/*
 * Holds the playback settings of an audio or video element (loop, autoplay, playing across slides,
 * and a stop page) as a save-info record under the contract name "ElementBehavior". Each property
 * is bound to a member name in the saved data. Clone copies the four values into a new instance.
 */
using Sytazo.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("ElementBehavior", Description = "音视频播放行为")]
    public class ElementBehaviorSaveInfo : SaveInfo
    {
        /// <summary>
        /// 是否循环播放
        /// </summary>
        [SaveInfoMember("IsLoopPlay")]
        public bool IsLoopPlay { get; set; }
        /// <summary>
        /// 是否自动播放
        /// </summary>
        [SaveInfoMember("IsAutoPlay")]
        public bool IsAutoPlay { get; set; }
        /// <summary>
        /// 是否支持跨页面播放
        /// </summary>
        [SaveInfoMember("IsCrossSlidePlay")]
        public bool IsCrossSlidePlay { get; set; }
        /// <summary>
        /// 到页面N停止
        /// </summary>
        [SaveInfoMember("StopPlayPageNumber",DefaultValue=0)]
        public int StopPlayPageNumber { get; set; }

        /// <summary>
        /// All four fields are value types, so changing the clone never affects this instance.
        /// </summary>
        public ElementBehaviorSaveInfo Clone()
        {
            var elementBehaviorSaveInfo = new ElementBehaviorSaveInfo()
            {
                IsLoopPlay = IsLoopPlay,
                IsAutoPlay = IsAutoPlay,
                IsCrossSlidePlay = IsCrossSlidePlay,
                StopPlayPageNumber = StopPlayPageNumber
            };
            return elementBehaviorSaveInfo;
        }
    }
}
