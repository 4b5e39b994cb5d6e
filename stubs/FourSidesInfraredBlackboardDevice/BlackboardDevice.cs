// Stand-in for the four-sides infrared blackboard's controller (USB HID, VID 0x1FF7, PID 0x0F50 or 0x0F26),
// a device that cannot be had here. Without it there is no device: McuHunter lists none off Windows, so
// MCUConnector.Start returns false. Given 64-byte input reports, it takes the place of the handle Start
// opens: it hands the reports to the connector's own read loop, one report a read, as the device does,
// and then stays silent like an idle device, its next read never completing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Paint.FourSidesInfraredBlackboardSDK;

namespace Stubs
{
    public sealed class BlackboardDevice : FileStream
    {
        private readonly Queue<byte[]> _reports;
        private readonly TaskCompletionSource<bool> _played = new TaskCompletionSource<bool>();

        public BlackboardDevice(IEnumerable<byte[]> reports)
            : base(Path.GetTempFileName(), FileMode.Open, FileAccess.Read, FileShare.None, 1, FileOptions.DeleteOnClose)
        {
            _reports = new Queue<byte[]>(reports);
        }

        /// <summary>
        /// Completes when the connector asks for the read after the last report, that is, once it has
        /// handled every report.
        /// </summary>
        public Task Played => _played.Task;

        /// <summary>
        /// Opens this device for the connector in place of the handle that Start opens, and starts the
        /// connector's read loop.
        /// </summary>
        public void Connect(MCUConnector connector)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(MCUConnector).GetField("_fileStream", flags).SetValue(connector, this);
            typeof(MCUConnector).GetMethod("DoWork", flags).Invoke(connector, null);
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (_reports.Count == 0)
            {
                _played.TrySetResult(true);
                return new TaskCompletionSource<int>().Task;
            }
            var report = _reports.Dequeue();
            var n = Math.Min(count, report.Length);
            Array.Copy(report, 0, buffer, offset, n);
            return Task.FromResult(n);
        }
    }
}
