/*
 * Parses three arguments (video path, JPEG output path, capture second), starts a frame capture
 * and reports the elapsed time when the capture's completion event fires, then exits with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;

namespace ThumbnailGenerator
{
	internal class Program
	{
		private static void Main(string[] args)
		{

            // Fewer than three arguments ends the program silently, with no message.
            if (args == null || args.Length < 3) return;

            if (!File.Exists(args[0]))
            {
                Console.Write("error : file is not exist");
                return;
            }

            double sec;
            if (!double.TryParse(args[2], out sec))
            {
                Console.Write("error : capture time format is invalid");
                return;
            }

		    Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
                
            Console.WriteLine("video thumbnail is generating...");
            VideoCaptrue captrue = new VideoCaptrue(args[0], args[1], sec);
            captrue.ThumbnailCaptured += (s, e) =>
            {
                Console.WriteLine("finished thumbnail capture.");
                Console.WriteLine("spend times:" + stopwatch.Elapsed);
                Environment.Exit(0);
            };

		    // Blocks here, pumping this thread's dispatcher so the player's events are delivered;
		    // the process ends through the Environment.Exit call in the handler.
		    Dispatcher.Run();
		}
	}
}
