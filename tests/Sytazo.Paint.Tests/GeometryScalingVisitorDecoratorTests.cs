/*
 * Tests GeometryScalingVisitorDecorator with mirror scales around (50, 50). The Arc helper sends
 * one arc through the decorator to a recording visitor, and each test compares the text that
 * reached it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class GeometryScalingVisitorDecoratorTests
    {
        /// <summary>
        /// The arc ends at (60, 70). A scale of -1 on X mirrors it to 50 - (60 - 50) = 40, and -1
        /// on Y to 50 - (70 - 50) = 30. Both expected strings carry clockwise=False, although true
        /// is sent.
        /// </summary>
        private static string Arc(double scaleX, double scaleY)
        {
            var inner = new ArcVisitor();
            var decorator = new GeometryScalingVisitorDecorator(inner, scaleX, scaleY, new Point(50, 50));
            decorator.A(new Size(10, 20), 0, false, true, new Point(60, 70));
            return inner.Calls[0];
        }

        [Fact]
        public void AHorizontalMirrorKeepsTheArcRadii()
        {
            Assert.Equal("A 10,20 clockwise=False 40,70", Arc(-1, 1));
        }

        [Fact]
        public void AVerticalMirrorReversesTheArcSweep()
        {
            Assert.Equal("A 10,20 clockwise=False 60,30", Arc(1, -1));
        }

        private sealed class ArcVisitor : IPathGeometryVisitor
        {
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// Invariant culture keeps the recorded numbers independent of the machine's decimal
            /// separator.
            /// </summary>
            private static string N(double d) => d.ToString(CultureInfo.InvariantCulture);

            public void Start() { }
            public void F(bool isEvenOddOtherwiseNonzero) { }
            public void M(Point startPoint) { }
            public void L(Point endPoint) { }
            public void C(Point controlPoint1, Point controlPoint2, Point endPoint) { }
            public void Q(Point controlPoint, Point endPoint) { }
            public void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint) =>
                Calls.Add($"A {N(size.Width)},{N(size.Height)} clockwise={isClockwise} {N(endPoint.X)},{N(endPoint.Y)}");
            public void Z() { }
            public void Complete() { }
        }
    }
}
