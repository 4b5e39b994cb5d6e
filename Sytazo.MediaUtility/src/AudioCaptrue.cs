/*
 * Reads an audio file's duration with the WPF MediaPlayer and reports it once through Captured.
 * Both handlers are attached before the file is opened, and each one raises Captured and then
 * closes the player. Message 0 carries a MediaInfo that holds only Duration; message 1 carries
 * null.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Sytazo.MediaUtility.Interface;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 音频捕获器
    /// </summary>
    internal class AudioCaptrue : IAudioCapture
    {
        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        public event EventHandler<CapturedEventArgs> Captured;
        public AudioCaptrue(string filePath)
        {
            var mediaPlayer = new MediaPlayer();
            mediaPlayer.MediaOpened += (s, e) =>
            {
                // NaturalDuration has no TimeSpan when the length is unknown, so Duration falls
                // back to zero in that case.
                OnCaptured(new CapturedEventArgs(0, new MediaInfo
                {
                    Duration = mediaPlayer.NaturalDuration.HasTimeSpan ? mediaPlayer.NaturalDuration.TimeSpan : TimeSpan.Zero
                }));
                mediaPlayer.Close();
            };

            mediaPlayer.MediaFailed += (s, e) =>
            {
                OnCaptured(new CapturedEventArgs(1, null));
                mediaPlayer.Close();
            };

            // The path is made absolute because the Uri constructor rejects relative paths.
            mediaPlayer.Open(new Uri(Path.GetFullPath(filePath)));
        }

        protected virtual void OnCaptured(CapturedEventArgs e)
        {
           Captured?.Invoke(this, e);
        }
    }
}
