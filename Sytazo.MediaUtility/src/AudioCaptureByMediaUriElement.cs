/*
 * Reads an audio file's duration through MediaUriElement and reports it once through Captured.
 * MediaOpened reports message 0 with a MediaInfo that holds only Duration. MediaFailed reports
 * message 1 with null, and either handler closes the element after raising the event.
 */
using System;
using System.IO;
using System.Windows;
using Sytazo.MediaUtility.Interface;
using Sytazo.Windows.Media.Controls;
using Sytazo.Windows.Media.MediaPlayers;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 异步获取音频文件的子项
    /// </summary>
    public class AudioCaptureByMediaUriElement : IAudioCapture
    {
        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        public event EventHandler<CapturedEventArgs> Captured;
        /// <param name="filePath">文件路径</param>
        public AudioCaptureByMediaUriElement(string filePath)
        {          
            var mediaPlayer = new MediaUriElement();
            mediaPlayer.MediaOpened += (s, e) =>
            {
                OnCaptured(new CapturedEventArgs(0, new MediaInfo
                {
                    Duration = mediaPlayer.MediaDuration != TimeSpan.Zero ? mediaPlayer.MediaDuration : TimeSpan.Zero
                }));
                mediaPlayer.Close();
            };

            mediaPlayer.MediaFailed += (s, e) =>
            {
                OnCaptured(new CapturedEventArgs(1, null));
                mediaPlayer.Close();
            };

            // Assigning Source starts the open, so it comes last, after both handlers are
            // attached. The path is made absolute because the Uri constructor rejects relative
            // paths.
            mediaPlayer.Source = new Uri(Path.GetFullPath(filePath));
        }

        protected virtual void OnCaptured(CapturedEventArgs e)
        {
           Captured?.Invoke(this, e);
        }
    }
}
