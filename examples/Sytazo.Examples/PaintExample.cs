/*
 * Runs two whiteboard rules without a screen. "path" feeds a path data string to the parser, which
 * calls a printing visitor once for each command it reads. "link" parses a hyperlink, converts it
 * to the form a document stores, and prints each property of that stored object. It then converts
 * the stored object back to show the round trip. Numbers are printed in the invariant culture so
 * the output does not depend on the machine's locale.
 */
using System;
using System.Globalization;
using System.Windows;
using Sytazo.Paint;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Examples
{
    /// <summary>
    /// The whiteboard features' rules that run without a screen: how a shape's path data is read
    /// command by command, and how a hyperlink is stored in a document and read back (Sytazo.Paint).
    /// </summary>
    public static class PaintExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 2 && args[0] == "path")
            {
                // The parser drives the visitor: it calls Start, then one method for each command,
                // then Complete.
                MiniLanguageParser.Visit(args[1], new PrintingVisitor());
                return 0;
            }
            if (args.Length == 2 && args[0] == "link")
            {
                // The protocol and content part come from the parsed link, not from the raw
                // argument.
                var link = new Hyperlink(args[1]);
                Console.WriteLine($"protocol: {link.Protocol}, content: {link.GetContentPart()}");
                // A null result means the link's protocol has no stored form, and the run then
                // ends with exit code 1.
                var stored = LegacyHyperlinkConverter.ConvertToLegacy(link);
                if (stored == null)
                {
                    Console.WriteLine("not stored: only swaction, http, https and file links have a storage form");
                    return 1;
                }
                // Reflection lists every public property of whatever type the converter returned,
                // so the output follows that type's shape.
                foreach (var property in stored.GetType().GetProperties())
                {
                    Console.WriteLine($"stored as {stored.GetType().Name}.{property.Name} = {property.GetValue(stored)}");
                }
                // Converting the stored object back shows whether the link survives the round
                // trip.
                Console.WriteLine("read back: " + LegacyHyperlinkConverter.ConvertFromLegacy(stored));
                return 0;
            }
            Console.WriteLine("usage: paint path <path data> | paint link <hyperlink>");
            return 2;
        }

        /// <summary>
        /// Each callback receives a context pointing into the original string, so every output line
        /// starts with the exact source text of that command.
        /// </summary>
        private sealed class PrintingVisitor : IPathSyntaxVisitor
        {
            /// <summary>
            /// The invariant culture keeps the decimal point a '.' and so keeps it apart from the
            /// ", " between coordinates.
            /// </summary>
            private static string P(Point p) => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", p.X, p.Y);

            /// <summary>
            /// The command's source text, OriginalText from StartIndex for Length characters, is
            /// left-aligned in a 24-character column, and the meaning follows it.
            /// </summary>
            private static void Write(in CommandContext context, string text) =>
                Console.WriteLine($"{context.OriginalText.Substring(context.StartIndex, context.Length),-24} {text}");

            /// <summary>
            /// Start and Complete print nothing, so only the commands themselves appear.
            /// </summary>
            public void Start(in CommandContext context) { }
            /// <summary>
            /// The flag chooses between the even-odd and the non-zero fill rule.
            /// </summary>
            public void F(in CommandContext context, bool isEvenOdd) => Write(context, isEvenOdd ? "fill even-odd" : "fill non-zero");
            public void M(in CommandContext context, Point startPoint) => Write(context, "move to " + P(startPoint));
            public void L(in CommandContext context, Point endPoint) => Write(context, "line to " + P(endPoint));
            public void H(in CommandContext context, double x) => Write(context, "horizontal line to x " + x.ToString(CultureInfo.InvariantCulture));
            public void V(in CommandContext context, double y) => Write(context, "vertical line to y " + y.ToString(CultureInfo.InvariantCulture));
            public void C(in CommandContext context, Point c1, Point c2, Point end) => Write(context, $"cubic curve via {P(c1)} {P(c2)} to {P(end)}");
            public void Q(in CommandContext context, Point c, Point end) => Write(context, $"quadratic curve via {P(c)} to {P(end)}");
            /// <summary>
            /// The smooth forms receive only the points written in the text: the second control
            /// point and the end for S, and the end alone for T.
            /// </summary>
            public void S(in CommandContext context, Point c2, Point end) => Write(context, $"smooth cubic curve via {P(c2)} to {P(end)}");
            public void T(in CommandContext context, Point end) => Write(context, $"smooth quadratic curve to {P(end)}");
            /// <summary>
            /// Size carries the two radii. The two flags pick the large or small arc and the
            /// turning direction.
            /// </summary>
            public void A(in CommandContext context, Size size, double angle, bool large, bool clockwise, Point end) =>
                Write(context, $"arc radii {size.Width.ToString(CultureInfo.InvariantCulture)} x {size.Height.ToString(CultureInfo.InvariantCulture)}, turned {angle.ToString(CultureInfo.InvariantCulture)}, {(large ? "large" : "small")}, {(clockwise ? "clockwise" : "counter-clockwise")} to {P(end)}");
            public void Z(in CommandContext context) => Write(context, "close");
            public void Complete() { }
        }
    }
}
