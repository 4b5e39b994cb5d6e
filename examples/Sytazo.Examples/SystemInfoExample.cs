/*
 * Prints OS, memory, disk, network and CPU figures for the machine. The disk figures are for the
 * drive given as the argument, or else for the root of the temp folder's path. The CPU figure
 * needs two readings one second apart. If reading the counter throws InvalidOperationException,
 * the message is printed instead and the exit code is still 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Sytazo.Diagnostics.SystemInfo;

namespace Sytazo.Examples
{
    internal static class SystemInfoExample
    {
        public static int Run(string[] args)
        {
            // Without an argument the drive is the root of the temp path, for example "C:\" for a
            // temp folder on drive C.
            var drive = args.Length > 0 ? args[0] : Path.GetPathRoot(Path.GetTempPath());
            var computer = OSInfomation.ComputerInfo;
            Console.WriteLine($"OS: {computer.OSFullName} ({computer.OSPlatform} {computer.OSVersion})");
            Console.WriteLine($"memory: {computer.AvailablePhysicalMemory:N0} of {computer.TotalPhysicalMemory:N0} bytes free");
            Console.WriteLine($"disk {drive}: {OSInfomation.Driver.GetDiskAvailableFreeSpace(drive):N0} of {OSInfomation.Driver.GetDiskTotalSpace(drive):N0} bytes free");
            var sent = OSInfomation.Network.GetNetworkSentBytes().ToList();
            var received = OSInfomation.Network.GetNetworkReceivedBytes().ToList();
            // The last value of each list is left out of both the adapter count and the sums; for
            // sent bytes [a, b, c] it prints 2 adapters and a + b.
            Console.WriteLine($"network: {sent.Count - 1} adapters, {sent.Take(sent.Count - 1).Sum():N0} bytes sent, {received.Take(received.Count - 1).Sum():N0} received");
            try
            {
                // A counter's first reading is always 0: the second, a second later, is the use over that second.
                OSInfomation.PerformanceInfo.GetCpuCurrentPerformanceValue();
                Thread.Sleep(1000);
                Console.WriteLine($"cpu: {OSInfomation.PerformanceInfo.GetCpuCurrentPerformanceValue():F1} %");
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine("cpu: " + e.Message);
            }
            return 0;
        }
    }
}
