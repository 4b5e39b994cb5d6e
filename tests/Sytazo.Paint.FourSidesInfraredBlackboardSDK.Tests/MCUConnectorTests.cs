using System;
using System.Collections.Generic;
using Stubs;
using Xunit;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK.Tests
{
    public class MCUConnectorTests
    {
        /// <summary>
        /// A controller report: 0xFA, the command (little-endian), then six 10-byte touch records
        /// (status, ID, X, Y, W, H); slots past the given touches are empty (ID 255).
        /// </summary>
        private static byte[] Report(int command, params (int status, int id, int x, int y, int w, int h)[] touches)
        {
            var report = new byte[64];
            report[0] = 0xFA;
            report[1] = (byte)command;
            report[2] = (byte)(command >> 8);
            for (var i = 0; i < 6; i++)
            {
                var offset = 3 + 10 * i;
                var t = i < touches.Length ? touches[i] : (status: 0, id: 255, x: 0, y: 0, w: 0, h: 0);
                report[offset] = (byte)t.status;
                report[offset + 1] = (byte)t.id;
                BitConverter.GetBytes((ushort)t.x).CopyTo(report, offset + 2);
                BitConverter.GetBytes((ushort)t.y).CopyTo(report, offset + 4);
                BitConverter.GetBytes((ushort)t.w).CopyTo(report, offset + 6);
                BitConverter.GetBytes((ushort)t.h).CopyTo(report, offset + 8);
            }
            return report;
        }

        /// <summary>
        /// Plays the reports through the device stand-in into a connector: its touches, and "left" or
        /// "right" for each button click, in order.
        /// </summary>
        private static List<object> Play(params byte[][] reports)
        {
            var connector = new MCUConnector();
            var events = new List<object>();
            connector.Touch += (s, e) => events.Add(e);
            connector.LeftButtonClick += (s, e) => events.Add("left");
            connector.RightButtonClick += (s, e) => events.Add("right");
            using (var device = new BlackboardDevice(reports))
            {
                device.Connect(connector);
                Assert.True(device.Played.Wait(TimeSpan.FromSeconds(10)));
            }
            return events;
        }

        [Theory]
        [InlineData(0x100, TouchRegion.LeftBoard)]
        [InlineData(0x200, TouchRegion.RightBoard)]
        public void PanelTouchesBecomeTouchEvents(int command, TouchRegion region)
        {
            var events = Play(Report(command,
                (0x7, 0, 32767, 8192, 80, 96),
                (0, 255, 0, 0, 0, 0),
                (0x4, 3, 0, 32767, 0, 0),
                (0x7, 9, 16384, 16384, 480, 480)));

            Assert.Equal(3, events.Count);
            var pen = Assert.IsType<TouchEventArgs>(events[0]);
            Assert.Equal((256, TouchStatus.MOVE, region), (pen.ID, pen.TouchStatus, pen.Region));
            Assert.Equal((1.0, 0.25), (pen.X, Math.Round(pen.Y, 3)));
            Assert.Equal((10, 12), ((int)pen.W, (int)pen.H));
            // A lift comes as a second DOWN for the contact: DOWN and UP share one value.
            var lift = Assert.IsType<TouchEventArgs>(events[1]);
            Assert.Equal((259, TouchStatus.UP, region), (lift.ID, lift.TouchStatus, lift.Region));
            Assert.Equal((0.0, 1.0), (lift.X, lift.Y));
            // Width and height come divided by 8: 60 x 60, an area past the eraser's 3000.
            var large = Assert.IsType<TouchEventArgs>(events[2]);
            Assert.Equal((265, 60, 60), (large.ID, (int)large.W, (int)large.H));
            Assert.True(large.W * large.H > 3000);
        }

        [Fact]
        public void ButtonReportsRaiseTheirClicks()
        {
            Assert.Equal(new object[] { "left", "right", "left" }, Play(Report(0x101), Report(0x201), Report(0x101)));
        }

        [Fact]
        public void ReportsWithAnotherHeadOrCommandAreIgnored()
        {
            var otherHead = Report(0x101);
            otherHead[0] = 0xFB;
            Assert.Empty(Play(otherHead, Report(0x300, (0x7, 0, 1, 1, 1, 1)), Report(0x001)));
        }
    }
}
