/*
 * Runs as the helper process that MediaUtil launches. Its arguments are media type, useWmp and
 * file path, plus an optional thumbnail path and capture second for video. It builds one capturer,
 * starts a ten-second timer and pumps the WPF dispatcher on this STA thread. Whichever of the
 * capture event or the timer fires first writes the result and calls Environment.Exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;
using Sytazo.MediaUtility.Interface;

namespace Sytazo.MediaUtility
{
    public static class Program
    {
        [STAThread()]
        public static void Main(string[] args)
        {
            //读取参数
            if (null == args || args.Length < 3)
            {
                // Too few arguments end the process with no output at all.
                return;
            }

            var filePath = args[2];
            if (!File.Exists(filePath))
            {
                // Argument errors go to standard output, so the caller sees empty standard error
                // and, lacking a mediaInfo line, a null result.
                Console.WriteLine("error : file is not exist");
                return;
            }

            //媒体类型
            int mediaType;
            if (!int.TryParse(args[0], out mediaType))
            {
                Console.WriteLine("error :mediaType is not valid");
                return;
            }

            //是否使用 MediaPlayer 获取子项
            bool useWmp;
            if (!bool.TryParse(args[1], out useWmp))
            {
                Console.WriteLine("error :useWmp is not valid");
                return;
            }

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var autoCloseTimer = new DispatcherTimer();
            autoCloseTimer.Interval = TimeSpan.FromSeconds(10);
            // If nothing reports within ten seconds, the process writes the failure text and exits
            // with code 0, the same code used on success, so only the error stream tells the two
            // apart.
            autoCloseTimer.Tick += delegate
            {
                autoCloseTimer.Stop();
                Console.Error.Write("open failed");
                Environment.Exit(0);
            };
            autoCloseTimer.Start();

            Console.WriteLine("video thumbnail is generating...");
            if (mediaType == 0)
            {
                // True selects the MediaPlayer capturer and False the MediaUriElement one. Any
                // media type other than 0 is handled as video.
                IAudioCapture capture = useWmp ? (IAudioCapture)new AudioCaptrue(filePath): new AudioCaptureByMediaUriElement(filePath);
                capture.Captured += (s, e) =>
                {
                    autoCloseTimer.Stop();
                    Console.WriteLine("spend times:" + stopWatch.Elapsed);
                    //msg 0-ok,others-error
                    if (e.Message == 0)
                    {
                        Console.Write("mediaInfo:" + e.MediaInfo);
                    }
                    else
                    {
                        Console.Error.Write("open failed");
                    }
                    Environment.Exit(0);
                };
            }
            else
            {
                string thumbnailPath = null;
                if (args.Length >= 4)
                {
                    thumbnailPath = args[3];
                }

                double seconds = 0;
                // A missing or unparsable capture second becomes 0.
                if (args.Length >= 5 && !double.TryParse(args[4], out seconds))
                {
                    seconds = 0;
                }
                IVideoCapture videoCapturer =useWmp? (IVideoCapture) new VideoCaptrue(filePath,thumbnailPath,seconds): new VideoCaptureByD3D(filePath, thumbnailPath, seconds);
                videoCapturer.ThumbnailCaptured += (s, e) =>
                {
                    autoCloseTimer.Stop();
                    Console.WriteLine("finished thumbnail capture.");
                    Console.WriteLine("spend times:" + stopWatch.Elapsed);

                    //msg 0-ok,1-null,2-error,3-no thumbnail
                    if (e.Message == 2)
                    {
                        // Only code 2 counts as failure. For code 1 with null info, the bare
                        // "mediaInfo:" written below parses to null in MediaUtil.
                        Console.Error.Write( "open failed");
                    }
                    else
                    {
                        Console.Write("mediaInfo:" + e.MediaInfo);
                    }
                    Environment.Exit(0);
                };
            }
            // Blocks while pumping events; the process ends only through Environment.Exit in a
            // handler or the timer.
            Dispatcher.Run();
        }
    }
}
