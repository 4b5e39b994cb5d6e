/*
 * Opens a video in a silent WPF MediaPlayer, grabs the frame at a requested second and saves it as
 * a JPEG. The constructor starts the open, seeks and pauses; the MediaOpened event then calls
 * StartCapture, which draws the current frame into a bitmap and encodes it. Successful captures,
 * capture errors and open failures all end by raising ThumbnailCaptured, the one completion
 * signal, so the creating thread must keep a dispatcher running to receive these events.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ThumbnailGenerator
{
    internal class VideoCaptrue
    {
        private static readonly int MaxSnapVideoWidth = 1280;
        private static readonly int MaxSnapVideoHeight = 720;

        private readonly MediaPlayer _mediaPlayer;

        private readonly string _thumbnailPath;

        private readonly double _captureSeconds;

        public VideoCaptrue(string filePath, string thumbnailPath, double seconds)
        {
            // Volume 0 keeps playback silent; ScrubbingEnabled lets the paused player show the
            // frame at a new position after a seek, which the capture relies on.
            _mediaPlayer = new MediaPlayer { Volume = 0, ScrubbingEnabled = true };
            _mediaPlayer.MediaOpened += (s, e) =>
            {
                StartCapture();
            };
            // A failed open is told as an error line, then still raises ThumbnailCaptured so the
            // caller's wait ends, though no file is written.
            _mediaPlayer.MediaFailed += (s, e) =>
            {
                Console.WriteLine("error : " + e.ErrorException.Message);
                OnThumbnailCaptured();
            };

            _mediaPlayer.Open(new Uri(Path.GetFullPath(filePath)));

            // Negative times become 0, which StartCapture treats as out of range, so they fall
            // back to the early frame.
            if (seconds <= 0) seconds = 0;

            _captureSeconds = seconds;
            _thumbnailPath = thumbnailPath;
            _mediaPlayer.Position = TimeSpan.FromSeconds(seconds);
            _mediaPlayer.Pause();
        }

        private void StartCapture()
        {
            try
            {
                var totalSeconds = _mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;

                // Times past the end or at zero seek to the first second instead; for example, 30
                // on a 20-second video seeks to 1, and a 0.5-second video seeks to 0.5. The sleep
                // gives the player one second after that seek before the frame is drawn.
                if (_captureSeconds >= totalSeconds || _captureSeconds <= 0)
                {
                    _mediaPlayer.Position = TimeSpan.FromSeconds(Math.Min(1, totalSeconds));
                    Thread.Sleep(1000);
                }

                var videoWidth = _mediaPlayer.NaturalVideoWidth;
                var videoHeight = _mediaPlayer.NaturalVideoHeight;

                // The bitmap is the video's natural size at 96 DPI, so each video pixel maps to
                // one bitmap pixel.
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(videoWidth, videoHeight, 96, 96, PixelFormats.Pbgra32);
                Rect videoRect = new Rect(0, 0, videoWidth, videoHeight);
                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawVideo(_mediaPlayer, videoRect);
                }

                renderTargetBitmap.Render(drawingVisual);

                BitmapFrame bitmapFrame = BitmapFrame.Create(renderTargetBitmap).GetCurrentValueAsFrozen() as BitmapFrame;


                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(bitmapFrame);
                // FileMode.Create overwrites any existing file at the thumbnail path.
                using (var stream = new FileStream(_thumbnailPath, FileMode.Create))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception e) { Console.WriteLine("error : " + e.Message); }
            finally
            {
                // This runs even when capture throws (after its error line), so the caller is
                // always notified, before the player is closed.
                OnThumbnailCaptured();

                _mediaPlayer.Close();
            }
        }

        public event EventHandler ThumbnailCaptured;
        protected virtual void OnThumbnailCaptured()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null reference.
            EventHandler handler = ThumbnailCaptured;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
