using System;
using System.IO;
using System.Linq;
using Stubs;
using Sytazo.Paint.FourSidesInfraredBlackboardSDK;

namespace Sytazo.Examples
{
    /// <summary>
    /// infrared &lt;report file&gt;: the touch and button events of the blackboard controller. With no
    /// device present, the file's 64-byte reports (hex, one a line) are played through the device
    /// stand-in.
    /// </summary>
    internal static class InfraredBlackboardExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: infrared <report file>");
                return 2;
            }
            var connector = new MCUConnector();
            connector.Touch += (s, e) => Console.WriteLine($"{e.Region} touch {e.ID} {e.TouchStatus} at ({e.X:0.###}, {e.Y:0.###}) size {e.W}x{e.H}");
            connector.LeftButtonClick += (s, e) => Console.WriteLine("left button");
            connector.RightButtonClick += (s, e) => Console.WriteLine("right button");
            // Version 2 is tried first, and version 1 is tried only if version 2 fails to start.
            if (connector.Start(MCUVersion.V2) || connector.Start(MCUVersion.V1))
            {
                Console.WriteLine("blackboard found: its events follow, Enter ends");
                Console.ReadLine();
                return 0;
            }
            Console.WriteLine("no blackboard found: playing the reports through the device stand-in");
            // Only hex digits are kept from each line, so spaces and separators drop, and blank
            // lines are skipped; for example "0A 1B" becomes 0x0A, 0x1B. A trailing odd digit is
            // dropped.
            var reports = File.ReadLines(args[0]).Select(line => string.Concat(line.Where(Uri.IsHexDigit)))
                .Where(hex => hex.Length > 0)
                .Select(hex => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray())
                .ToList();
            using (var device = new BlackboardDevice(reports))
            {
                device.Connect(connector);
                // Waiting for Played means every report has been delivered before the device is
                // disposed.
                device.Played.Wait();
            }
            return 0;
        }
    }
}
