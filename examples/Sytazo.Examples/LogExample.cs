/*
 * Sets up file logging in the folder named by the first argument and writes the remaining
 * arguments as one entry at the chosen level. It then waits for the logger to be disposed and
 * lists the folder's files. The configuration hands over the disposer through a callback, and the
 * listing comes after the wait.
 */
using System;
using System.IO;
using Sytazo.IO;

namespace Sytazo.Examples
{
    internal static class LogExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: log <folder> <debug|info|warn|error> <message>");
                return 2;
            }
            ILoggerDisposer disposer = null;
            Log.Initialize(new LoggerConfiguration(args[0]).ConfigureLoggerDisposer(d => disposer = d));
            // Every argument from the third on forms the message, so "log logs info a b" writes "a
            // b".
            var message = string.Join(" ", args, 2, args.Length - 2);
            switch (args[1])
            {
                case "debug": Log.Debug(message); break;
                case "info": Log.Info(message); break;
                case "warn": Log.Warn(message); break;
                // Any level word other than debug, info or warn writes an error entry, not only
                // "error".
                default: Log.Error(message); break;
            }
            disposer.NotifyAndWaitLoggerDisposedAsync().Wait();
            // Files whose path contains "last_" also have their whole text printed below their
            // size.
            foreach (var file in Directory.GetFiles(Path.GetFullPath(args[0])))
                Console.WriteLine($"{Path.GetFileName(file)}: {new FileInfo(file).Length} bytes" + (file.Contains("last_") ? Environment.NewLine + File.ReadAllText(file).TrimEnd() : ""));
            return 0;
        }
    }
}
