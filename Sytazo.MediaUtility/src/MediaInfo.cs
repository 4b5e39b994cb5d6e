using System;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 媒体信息
    /// </summary>
    public class MediaInfo
    {
        /// <summary>
        /// 视频横向分辨率
        /// </summary>
        public int NaturalVideoWidth { get; internal set; }

        /// <summary>
        /// 视频纵向分辨率
        /// </summary>
        public int NaturalVideoHeight { get; internal set; }

        /// <summary>
        /// 媒体持续时间
        /// </summary>
        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// This is the text the helper prints after "mediaInfo:": duration, width and height joined
        /// by '*'. ExtractMediaInfo splits on the same character and parses the same order.
        /// </summary>
        public override string ToString()
        {
            return $"{Duration}*{NaturalVideoWidth}*{NaturalVideoHeight}";
        }
    }

    /// <summary>
    /// 媒体打开信息
    /// </summary>
    public enum OpenState
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown,
        /// <summary>
        /// 打开失败
        /// </summary>
        Failed,
        /// <summary>
        /// 打开成功
        /// </summary>
        Succeed
    }

}
