using System;

namespace Sytazo.MediaUtility.Interface
{
    /// <summary>
    /// 音频字段捕获器的基本操作定义
    /// </summary>
    public interface IAudioCapture
    {
        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        event EventHandler<CapturedEventArgs> Captured;
    }
}
