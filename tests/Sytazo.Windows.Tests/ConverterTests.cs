/*
 * Checks the down-move-up converter's choice between tap and drag, using callbacks that record
 * each event as text, and the text form of the per-device tolerance value.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.Input;
using Xunit;

namespace Sytazo.Windows.Tests
{
    public class DragTapConverterTests
    {
        private readonly List<string> _events = new List<string>();

        /// <summary>
        /// Each callback logs its name and arguments: origin and current point, then for drags the
        /// offset from the origin and the last step.
        /// </summary>
        private DownMoveUpToDragTapEventConverter Create() => new DownMoveUpToDragTapEventConverter(
            (o, c) => _events.Add($"tap {o} {c}"),
            (o, c, v, l) => _events.Add($"started {o} {c} {v} {l}"),
            (o, c, v, l) => _events.Add($"delta {o} {c} {v} {l}"),
            (o, c, v, l) => _events.Add($"completed {o} {c} {v} {l}"));

        [Fact]
        public void MovesWithinTheToleranceEndAsATap()
        {
            var converter = Create();
            converter.Down(new Point(10, 10), 4);
            // The tolerance is 4; the move is 2,2 from the origin and the up point 3,0, so no drag
            // starts and only a tap with origin and up point is raised.
            converter.Move(new Point(12, 12));
            converter.Up(new Point(13, 10));

            Assert.Equal(new[] { "tap 10,10 13,10" }, _events);
        }

        [Fact]
        public void LeavingTheToleranceStartsADragAtTheOrigin()
        {
            var converter = Create();
            converter.Down(new Point(10, 10), 4);
            // 15,10 lies 5 from the origin, past the tolerance, so the drag starts at 10,10 and
            // the first delta carries the whole 5,0.
            converter.Move(new Point(15, 10));
            converter.Move(new Point(20, 12));
            converter.Up(new Point(21, 12));
            // A move after Up raises nothing.
            converter.Move(new Point(50, 50));

            Assert.Equal(new[]
            {
                "started 10,10 10,10 0,0 0,0",
                "delta 10,10 15,10 5,0 5,0",
                "delta 10,10 20,12 10,2 5,2",
                "completed 10,10 21,12 11,2 1,0",
            }, _events);
            Assert.False(converter.IsDragging);
        }
    }

    public class DeviceValueTests
    {
        [Fact]
        public void ToleranceTextGivesOneOrThreeValues()
        {
            var converter = new DeviceInputDoubleDifferentialValueConverter();

            // Spaces around the parts are ignored; three parts give mouse, touch and stylus, one
            // part applies to all three, and two parts throw a FormatException.
            var three = (DeviceInputDoubleDifferentialValue)converter.ConvertFrom(null, null, "1, 16 ,4");
            var one = (DeviceInputDoubleDifferentialValue)converter.ConvertFrom(null, null, "3");

            Assert.Equal((1.0, 16.0, 4.0), (three.Mouse, three.Touch, three.Stylus));
            Assert.Equal((3.0, 3.0, 3.0), (one.Mouse, one.Touch, one.Stylus));
            Assert.Equal("1,16,4", converter.ConvertTo(null, null, three, typeof(string)));
            Assert.Throws<System.FormatException>(() => converter.ConvertFrom(null, null, "1,2"));
        }
    }
}
