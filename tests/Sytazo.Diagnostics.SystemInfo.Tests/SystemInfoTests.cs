/*
 * Runs the system information helpers against the real machine, so the tests check ranges and
 * sentinel results rather than fixed figures. An empty path gives long.MaxValue for total disk
 * space and 0 for free space, the network byte lists end in -1, and the CPU query either returns a
 * number or throws when the Processor counter category is missing.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Sytazo.Diagnostics.SystemInfo;
using Xunit;

namespace Sytazo.Diagnostics.SystemInfo.Tests
{
    public class SystemInfoTests
    {
        [Fact]
        public void DiskSpaceOfARealDriveAndOfABadOne()
        {
            // The drive holding the temp folder exists, so its figures are real; free space must
            // lie between 0 and the total.
            var root = Path.GetPathRoot(Path.GetTempPath());
            var total = OSInfomation.Driver.GetDiskTotalSpace(root);
            Assert.InRange(OSInfomation.Driver.GetDiskAvailableFreeSpace(root), 0L, total);
            Assert.True(total < long.MaxValue);
            Assert.Equal(long.MaxValue, OSInfomation.Driver.GetDiskTotalSpace(""));
            Assert.Equal(0L, OSInfomation.Driver.GetDiskAvailableFreeSpace(""));
        }

        [Fact]
        public void NetworkBytesEndWithMinusOne()
        {
            var sent = OSInfomation.Network.GetNetworkSentBytes().ToList();
            var received = OSInfomation.Network.GetNetworkReceivedBytes().ToList();
            Assert.Equal(-1, sent.Last());
            Assert.Equal(-1, received.Last());
            Assert.All(sent.Take(sent.Count - 1), b => Assert.True(b >= 0));
        }

        [Fact]
        public void CpuFiguresAreReadOrTheMissingCategoryIsReported()
        {
            var info = new PerformanceInfo();
            // Where the Processor category is absent, the CPU query is expected to throw
            // InvalidOperationException instead of returning a value.
            if (!PerformanceCounterCategory.Exists("Processor"))
            {
                Assert.Throws<System.InvalidOperationException>(() => info.GetCpuCurrentPerformanceValue());
                return;
            }
            Assert.False(float.IsNaN(info.GetCpuCurrentPerformanceValue()));
            var process = Process.GetCurrentProcess().ProcessName;
            // Reads the IO read rate for this test process's own name; only that it is not
            // negative is asserted.
            Assert.True(info.GetIOReadBytesPerSec(process) >= 0);
        }
    }
}
