using System;

namespace Sytazo.MediaUtility.Interface
{
    /// <summary>
    /// 视频缩略图捕获器的基本操作定义
    /// </summary>
    public interface IVideoCapture
    {
        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        event EventHandler<CapturedEventArgs> ThumbnailCaptured;

    }
}
