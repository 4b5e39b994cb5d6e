/*
 * Checks that IsScaleGesture rejects two fingers that move apart while one of them zigzags. Trace
 * stamps every point with the same DateTime.Now, so the traces differ only in position, not in
 * timing.
 */
using System.Windows;
using Sytazo.Paint.Features;
using Xunit;

namespace Sytazo.Paint.Tests;

public class ScaleGestureTesterTests
{
    private static List<TouchPoint> Trace(params (double X, double Y)[] points)
    {
        var now = DateTime.Now;
        return points.Select(p => new TouchPoint(now, new Point(p.X, p.Y))).ToList();
    }

    [Fact]
    public void TwoFingersApartWhereOneZigzagsAreNoScaleGesture()
    {
        // One finger moves straight to the left; the other moves to the right in a zigzag.
        var traces = new Dictionary<int, List<TouchPoint>>
        {
            [1] = Trace((100, 100), (90, 100), (80, 100), (70, 100), (60, 100), (50, 100), (40, 100)),
            [2] = Trace((200, 100), (210, 110), (220, 90), (230, 110), (240, 90), (250, 110), (260, 100)),
        };

        Assert.False(ScaleGestureTester.IsScaleGesture(traces, 2, 0.5, 0));
    }
}
