using System.Windows;
using Xunit;

namespace Sytazo.Paint.Framework.Tests
{
    /// <summary>
    /// The geometry that rotating elements about their origin rests on.
    /// </summary>
    public class TransformMathTests
    {
        [Fact]
        public void VisualOriginOfARotatedElementMapsBackToItsLogicalOrigin()
        {
            var bounds = new Rect(10, 20, 100, 50);
            var logical = new Point(0, 0);

            var visual = ElementExtensions.GetVisualOriginPoint(bounds, 90, logical);
            var back = ElementExtensions.GetLogicalOriginPoint(bounds, 90, visual);

            // The top left corner turned a quarter clockwise about the centre (50, 25).
            Assert.Equal(0.75, visual.X, 6);
            Assert.Equal(-0.5, visual.Y, 6);
            Assert.Equal(logical.X, back.X, 6);
            Assert.Equal(logical.Y, back.Y, 6);
        }
    }
}
