/*
 * Saves one video frame as a JPEG thumbnail using the WPF MediaPlayer and reports the outcome once
 * through ThumbnailCaptured. The constructor opens the file muted, seeks to the requested second
 * and pauses. MediaOpened then either calls StartCapture, which draws the current frame into a
 * bitmap and saves it, or reports code 3 with size and duration only. An open failure reports code
 * 2, and an exception during capture reports code 1.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.MediaUtility.Interface;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 视频缩略图捕获器
    /// </summary>
    internal class VideoCaptrue : IVideoCapture
    {
        /// <summary>
        /// 视频缩略图捕获器
        /// </summary>
        private readonly MediaPlayer _mediaPlayer;
        private readonly string _thumbnailPath;
        private readonly double _captureSeconds;
        public VideoCaptrue(string filePath, string thumbnailPath, double seconds)
        {
            // ScrubbingEnabled makes a paused player update its frame after a seek, so the pause
            // below still leaves a drawable frame at the requested position.
            _mediaPlayer = new MediaPlayer()
            {
                Volume = 0.0,
                ScrubbingEnabled = true
            };

            _mediaPlayer.MediaOpened += (s, e) =>
            {
                if (_mediaPlayer.HasVideo &&  !string.IsNullOrEmpty(thumbnailPath))
                {
                    StartCapture();
                }
                else
                {
                    MediaInfo info = GetMediaInfo();
                    _mediaPlayer.Close();
                    OnThumbnailCaptured(3, info);
                }
            };
            _mediaPlayer.MediaFailed += (s, e) =>
            {
                _mediaPlayer.Close();
                OnThumbnailCaptured(2, null);
            };

            //试图打开文件
            _mediaPlayer.Open(new Uri(Path.GetFullPath(filePath)));
            // Negative seconds are clamped to 0, which StartCapture treats as a request for the
            // default position.
            if (seconds <= 0)
            {
                seconds = 0;
            }

            _captureSeconds = seconds;
            _thumbnailPath = thumbnailPath;
            //将视频跳转到指定位置
            _mediaPlayer.Position = TimeSpan.FromSeconds(seconds);
            _mediaPlayer.Pause();
        }

        private MediaInfo GetMediaInfo()
        {
            return new MediaInfo
            {
                Duration = _mediaPlayer.NaturalDuration.TimeSpan,
                NaturalVideoWidth = _mediaPlayer.NaturalVideoWidth,
                NaturalVideoHeight = _mediaPlayer.NaturalVideoHeight
            };
        }

        private void StartCapture()
        {
            MediaInfo info = null;
            int msg = 0;
            try
            {
                double duration = _mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                // When the request is 0 or past the end, the frame is taken at one second, or at
                // the end of shorter media. For example, a 0.6 s clip gets position 0.6 s, while a
                // 120 s clip with a request of 30 is not re-sought. The sleep gives the seek time
                // before drawing.
                if (_captureSeconds >= duration || _captureSeconds <= 0)
                {
                    _mediaPlayer.Position = TimeSpan.FromSeconds(Math.Min(1, duration));
                    Thread.Sleep(1000);
                }
                var y = _mediaPlayer.NaturalVideoHeight;
                var x = _mediaPlayer.NaturalVideoWidth;
                info = GetMediaInfo();
                // The bitmap uses the video's natural pixel size at 96 DPI, so one drawing unit
                // maps to one pixel.
                RenderTargetBitmap bitmap = new RenderTargetBitmap(x, y, 96, 96, PixelFormats.Pbgra32);

                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawVideo(_mediaPlayer, new Rect(0, 0, x, y));
                }

                bitmap.Render(drawingVisual);

                BitmapFrame frame;
                frame = BitmapFrame.Create(bitmap).GetCurrentValueAsFrozen() as BitmapFrame;
                BitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(frame);
                // FileMode.Create overwrites any existing file at the thumbnail path.
                using (FileStream stream = new FileStream(_thumbnailPath, FileMode.Create))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception)
            {
                // info is already set if the failure came after GetMediaInfo, so code 1 can still
                // carry data.
                msg = 1;
            }
            finally
            {
                //捕获完毕后释放视频缩略图捕获器
                _mediaPlayer.Close();
                OnThumbnailCaptured(msg, info);
            }
        }


        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        public event EventHandler<CapturedEventArgs> ThumbnailCaptured;

        protected virtual void OnThumbnailCaptured(int msg, MediaInfo info)
        {
            if (this.ThumbnailCaptured != null)
            {
                this.ThumbnailCaptured(this, new CapturedEventArgs(msg, info));
            }
        }
    }

    /// <summary>
    /// Code meanings depend on the sender. Audio capturers use 0 for success and 1 for failure.
    /// Video capturers use 0 for a saved thumbnail, 1 for a capture exception, 2 for an open
    /// failure and 3 when no thumbnail was taken.
    /// </summary>
    public class CapturedEventArgs : EventArgs
    {
        public int Message { get; private set; }
        public MediaInfo MediaInfo { get; private set; }

        public CapturedEventArgs(int msg, MediaInfo info)
        {
            this.Message = msg;
            this.MediaInfo = info;
        }
    }
}
