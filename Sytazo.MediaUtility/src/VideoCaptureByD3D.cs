/*
 * Saves a video frame as a JPEG thumbnail using MediaUriElement and reports through
 * ThumbnailCaptured with the same codes as the MediaPlayer capturer. The constructor sets Source,
 * seeks and plays, and MediaOpened moves an out-of-range seek back. StartRendered then queues a
 * pause followed by StartCapture on the current dispatcher, or reports code 3 without an image.
 * StartCapture copies the element's current video image into the file, and MediaFailed reports
 * code 2.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sytazo.MediaUtility.Interface;
using Sytazo.Windows.Media.Controls;
using Sytazo.Windows.Media.MediaPlayers;

namespace Sytazo.MediaUtility
{
    /// <summary>
    /// 视频缩略图捕获器
    /// </summary>
    public class VideoCaptureByD3D : IVideoCapture
    {
        /// <summary>
        /// 视频缩略图捕获器
        /// </summary>
        private readonly MediaUriElement _mediaPlayer;
        private readonly string _thumbnailPath;
        private readonly double _captureSeconds;
        public VideoCaptureByD3D(string filePath, string thumbnailPath, double seconds)
        {
            _mediaPlayer = new MediaUriElement()
            {
                Volume = 0.0,
            };

            // The handler reads _captureSeconds, which the constructor assigns before it sets
            // Source.
            _mediaPlayer.MediaOpened += (s, e) =>
            {
                double duration = _mediaPlayer.MediaDuration.TotalSeconds;
                // A request of 0 stays at the start; only a request at or past the end moves. For
                // example, a request of 300 on a 45 s video gives min(1, 45) = 1 s.
                if (_captureSeconds >= duration || _captureSeconds < 0)
                {
                    _mediaPlayer.MediaPosition = TimeSpan.FromSeconds(Math.Min(1, duration));
                }
            };
            _mediaPlayer.MediaFailed += (s, e) =>
            {
                _mediaPlayer.Close();
                OnThumbnailCaptured(2, null);
            };

            #region 截取缩略图

            _mediaPlayer.StartRendered += (s, e) =>
            {
                if (_mediaPlayer.HasVideo && !string.IsNullOrEmpty(thumbnailPath))
                {
                    //当视频大小,进度准备好的时候,就可以开启捕获器截取缩略图了
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action) delegate
                    {
                        _mediaPlayer.Pause();
                        Thread.Sleep(50);
                    });
                    // Both operations are queued at Background priority on the same dispatcher, so
                    // the pause and its 50 ms wait run before StartCapture, and both wait for
                    // higher-priority work.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)StartCapture);
                }
                else
                {
                    MediaInfo info = GetMediaInfo();
                    _mediaPlayer.Close();
                    OnThumbnailCaptured(3, info);
                }
            };
            #endregion
            // Negative seconds are clamped to 0 before being stored for the MediaOpened handler.
            if (seconds <= 0)
            {
                seconds = 0;
            }

            _captureSeconds = seconds;
            _thumbnailPath = thumbnailPath;
            //试图打开文件
            _mediaPlayer.Source = new Uri(Path.GetFullPath(filePath));
            //将视频跳转到指定位置
            _mediaPlayer.MediaPosition = TimeSpan.FromSeconds(_captureSeconds);
            // Playback starts here; the pause only comes from the StartRendered handler, after
            // frames have been drawn.
            _mediaPlayer.Play();
        }

        private MediaInfo GetMediaInfo()
        {
            return new MediaInfo
            {
                Duration = _mediaPlayer.MediaDuration,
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
                    var videoImage = _mediaPlayer.GetVideoImage();
                    // The size comes from the captured image, not the natural video size.
                    // Convert.ToInt32 rounds half to even, so 1919.5 becomes 1920.
                    var x = Convert.ToInt32(videoImage.Width);
                    var y = Convert.ToInt32(videoImage.Height);
                    // info is read before drawing, so a later exception still reports it with code
                    // 1.
                    info = GetMediaInfo();
                    RenderTargetBitmap bitmap = new RenderTargetBitmap(x, y, 96, 96, PixelFormats.Pbgra32);

                    DrawingVisual drawingVisual = new DrawingVisual();
                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        drawingContext.DrawImage(videoImage, new Rect(0, 0, x, y));
                    }

                    bitmap.Render(drawingVisual);

                    BitmapFrame frame;
                    frame = BitmapFrame.Create(bitmap).GetCurrentValueAsFrozen() as BitmapFrame;

                    BitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(frame);
                    using (FileStream stream = new FileStream(_thumbnailPath, FileMode.Create))
                    {
                        encoder.Save(stream);
                    }
                }
                catch (Exception)
                {
                    msg = 1;
                }
                finally
                {
                    //捕获完毕后释放视频缩略图捕获器
                    _mediaPlayer.Close();
                    // The element is closed and the event raised from finally, after both success
                    // and failure.
                    OnThumbnailCaptured(msg, info);
                }
            
        }


        /// <summary>
        /// 缩略图捕获完毕事件
        /// </summary>
        public event EventHandler<CapturedEventArgs> ThumbnailCaptured;

        /// <summary>
        /// The event is raised only when a handler is attached. Program attaches its handler after
        /// construction and before Dispatcher.Run starts delivering events.
        /// </summary>
        protected virtual void OnThumbnailCaptured(int msg, MediaInfo info)
        {
            if (this.ThumbnailCaptured != null)
            {
                this.ThumbnailCaptured(this, new CapturedEventArgs(msg, info));
            }
        }
    }
}
