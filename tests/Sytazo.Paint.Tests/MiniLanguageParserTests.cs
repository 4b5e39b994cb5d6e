/*
 * Tests MiniLanguageParser.Visit by recording, as text, each call it makes on an
 * IPathSyntaxVisitor. Parse runs one path string through a fresh RecordingVisitor and returns its
 * list, so each expectation reads as the call order. Start comes first, complete comes last, and
 * there is one entry per command in between.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class MiniLanguageParserTests
    {
        private static List<string> Parse(string pathData)
        {
            var visitor = new RecordingVisitor();
            MiniLanguageParser.Visit(pathData, visitor);
            return visitor.Calls;
        }

        [Fact]
        public void EachCommandLetterReachesTheVisitorWithItsNumbers()
        {
            // The arc reads as radii 5 by 6, rotation 30, large-arc flag 1 (True), sweep flag 0
            // (clockwise False) and end point (17, 18).
            var calls = Parse("F1 M10,20 L30,40 H50 V60 C1,2 3,4 5,6 Q7,8 9,10 S11,12 13,14 T15,16 A5,6 30 1 0 17,18 Z");

            Assert.Equal(new[]
            {
                "start", "F nonzero", "M 10,20", "L 30,40", "H 50", "V 60", "C 1,2 3,4 5,6", "Q 7,8 9,10",
                "S 11,12 13,14", "T 15,16", "A 5,6 30 large=True clockwise=False 17,18", "Z", "complete",
            }, calls);
        }

        [Fact]
        public void LowerCaseLettersReadTheSameNumbersAndF0IsEvenOdd()
        {
            // F0 selects even-odd and F1 nonzero. The letters m, l and z keep their lower case in
            // context.Command, and a space can stand between coordinates in place of a comma.
            var calls = Parse("F0 m1 2 l3 4 z");

            Assert.Equal(new[] { "start", "F evenodd", "m 1,2", "l 3,4", "z", "complete" }, calls);
        }

        [Fact]
        public void NumbersAfterACommandRepeatIt()
        {
            var calls = Parse("M0,0 L1 2 3 4");

            // Four numbers after one L make two end points, so L is reported twice.
            Assert.Equal(new[] { "start", "M 0,0", "L 1,2", "L 3,4", "complete" }, calls);
        }

        [Fact]
        public void ANumberRunThatDoesNotParseReadsAsZero()
        {
            // a second point does not start a new number: "1.2.3" is one token, which is no number
            var calls = Parse("L1.2.3 5");

            // The bad token gives X = 0, and the 5 after it becomes Y.
            Assert.Equal(new[] { "start", "L 0,5", "complete" }, calls);
        }

        [Fact]
        public void AMinusSignStartsTheNextNumberInCompactPathData()
        {
            var calls = Parse("M10-20L-5-6");

            // With no separators, each minus sign ends the number before it: 10-20 reads as 10 and
            // -20, and the letter L starts the next command.
            Assert.Equal(new[] { "start", "M 10,-20", "L -5,-6", "complete" }, calls);
        }

        [Fact]
        public void ALowercaseExponentBelongsToItsNumber()
        {
            var calls = Parse("M1e2 2e-1 L3 4");

            // 1e2 is 100 and 2e-1 is 0.2. The minus after e stays in the exponent instead of
            // starting a new number.
            Assert.Equal(new[] { "start", "M 100,0.2", "L 3,4", "complete" }, calls);
        }

        [Fact]
        public void NullPathDataOrVisitorIsRejected()
        {
            Assert.Throws<ArgumentNullException>(() => MiniLanguageParser.Visit(null, new RecordingVisitor()));
            Assert.Throws<ArgumentNullException>(() => MiniLanguageParser.Visit("M0,0", null));
        }

        /// <summary>
        /// M, L and Z record context.Command, so their case shows in the output. The other methods
        /// record a fixed letter, so their lower-case forms cannot be told apart here.
        /// </summary>
        private sealed class RecordingVisitor : IPathSyntaxVisitor
        {
            public List<string> Calls { get; } = new List<string>();

            private static string P(Point p) => p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture);

            private static string N(double d) => d.ToString(CultureInfo.InvariantCulture);

            public void Start(in CommandContext context) => Calls.Add("start");
            public void F(in CommandContext context, bool isEvenOddOtherwiseNonzero) => Calls.Add(isEvenOddOtherwiseNonzero ? "F evenodd" : "F nonzero");
            public void M(in CommandContext context, Point startPoint) => Calls.Add(context.Command + " " + P(startPoint));
            public void L(in CommandContext context, Point endPoint) => Calls.Add(context.Command + " " + P(endPoint));
            public void H(in CommandContext context, double x) => Calls.Add("H " + N(x));
            public void V(in CommandContext context, double y) => Calls.Add("V " + N(y));
            public void C(in CommandContext context, Point controlPoint1, Point controlPoint2, Point endPoint) => Calls.Add($"C {P(controlPoint1)} {P(controlPoint2)} {P(endPoint)}");
            public void Q(in CommandContext context, Point controlPoint, Point endPoint) => Calls.Add($"Q {P(controlPoint)} {P(endPoint)}");
            public void S(in CommandContext context, Point controlPoint2, Point endPoint) => Calls.Add($"S {P(controlPoint2)} {P(endPoint)}");
            public void T(in CommandContext context, Point endPoint) => Calls.Add("T " + P(endPoint));
            public void A(in CommandContext context, Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint) =>
                Calls.Add($"A {N(size.Width)},{N(size.Height)} {N(rotationAngle)} large={isLargeArc} clockwise={isClockwise} {P(endPoint)}");
            public void Z(in CommandContext context) => Calls.Add(context.Command.ToString());
            public void Complete() => Calls.Add("complete");
        }
    }
}
