using System.Windows;
using Sytazo.Paint.Features.Controls.Navigation;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class ScrollViewerBoundsCalculatorTests
    {
        [Fact]
        public void AnElementLargerThanTheViewAndWhollyOutsideIsScrolledTowards()
        {
            var calculator = new ScrollViewerBoundsCalculator();

            // The element lies to the right of and below the view, so the view must move by
            // positive offsets to reach it.
            var offset = calculator.TranslateToAttractiveSpotBounds(new Rect(0, 0, 100, 100), new Rect(150, 150, 200, 200));

            Assert.Equal(new Vector(150, 150), offset);
        }
    }
}
