/*
 * A single callback contract for reporting a media failure along with the failing MediaBase.
 */
namespace Sytazo.Paint.Media
{
    public interface IMediaEventHandler
    {
        /// <summary>
        /// 指示媒体在运行时由于出现错误停止播放时触发<see cref="IMediaAdapter"/>中的事件
        /// </summary>
        void OnMediaFailed(MediaBase element, MediaFailedEventArgs e);
    }
}
