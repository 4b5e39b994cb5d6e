/*
 * Tests the function plotting code in two parts. PlottingTests builds Calculating settings and
 * checks the points CalculatAction samples: x steps from the minimum by the interval and ends once
 * at the maximum, and a point is marked IsBreak where y is infinite or outside the y range.
 * KeyMappingTests replays keypad presses through FunGraphEditHelper to build the shown formula and
 * a C# expression side by side, with a multiplication sign inserted where keys meet, then compiles
 * the C# text with MathCompilerUnit and runs it.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Sytazo.EasiNote.FunctionDraw;
using Sytazo.EasiNote.Utils;
using Xunit;

namespace Sytazo.EasiNote.FunctionDraw.Tests
{
    public class PlottingTests
    {
        /// <summary>
        /// Builds the sampling settings; the y range is what decides which points count as breaks.
        /// </summary>
        private static Calculating Sample(string express, double min, double max, double interval, double minY, double maxY)
        {
            return new Calculating
            {
                Express = express,
                MinValueX = min,
                MaxVauleX = max,
                Interval = interval,
                MinValueY = minY,
                MaxValueY = maxY
            };
        }

        [Fact]
        public void A_polynomial_is_sampled_over_the_range_with_its_right_end_once()
        {
            var points = Sample("X*X-1", -2, 2, 0.5, -10, 10).CalculatAction();

            // Going from -2 to 2 by 0.5 gives (2 - (-2)) / 0.5 + 1 = 9 points, with the right end
            // included once.
            Assert.Equal(9, points.Count);
            Assert.All(points, p => Assert.False(p.IsBreak));
            Assert.Equal(new[] { -2, -1.5, -1, -0.5, 0, 0.5, 1, 1.5, 2 }, points.Select(p => p.X));
            // Each y is x*x-1; for example x = -1.5 gives 2.25 - 1 = 1.25.
            Assert.Equal(new[] { 3, 1.25, 0, -0.75, -1, -0.75, 0, 1.25, 3 }, points.Select(p => p.Y));
        }

        [Fact]
        public void A_pole_and_values_out_of_the_y_range_break_the_curve()
        {
            // Steps of 0.25 over [-1, 1] give 9 points, index 0 at x = -1 and index 8 at x = 1.
            var points = Sample("1/X", -1, 1, 0.25, -3, 3).CalculatAction();

            // x = -0.25 gives -4 and x = 0.25 gives 4 (out of range), x = 0 gives infinity.
            Assert.Equal(new[] { false, false, false, true, true, true, false, false, false },
                points.Select(p => p.IsBreak));
            // Index 2 is x = -0.5, so 1/x = -2, which is inside [-3, 3] and kept as a normal
            // point.
            Assert.Equal(-2, points[2].Y);
            Assert.Equal(2, points[6].Y);
            // The last point is x = 1, where 1/x = 1.
            Assert.Equal(1, points.Last().Y);
        }
    }

    public class KeyMappingTests
    {
        /// <summary>
        /// Presses keys the way MathKeyBoardWindow's handlers do and returns the displayed text and the C# text.
        /// </summary>
        private static (string Eqml, string CSharp) Press(params string[] keys)
        {
            // eqml accumulates the shown text, while cSharp keeps one piece per key so GetLastChar
            // can look at what the previous key added.
            var eqml = "";
            var cSharp = new StringCollection();
            foreach (var key in keys)
            {
                // The last character of the C# text so far decides whether a multiplication sign
                // goes in front of the new key.
                var lastChar = FunGraphEditHelper.GetLastChar(cSharp);
                if (key.EndsWith("(") || key.EndsWith(","))
                {
                    // an advanced function key (no parameter keypad)
                    eqml += FunGraphEditHelper.AddMultiplyToCompress(lastChar, FunGraphEditHelper.GetEqmlStr(key, ""));
                    cSharp.Add(FunGraphEditHelper.AddMultiplyToCompress(lastChar, FunGraphEditHelper.GetCsharpStr(key, "")));
                }
                else
                {
                    // a number key
                    var content = FunGraphEditHelper.AddMultiplyToCompress(lastChar, key);
                    eqml += content;
                    // The x key is the only one whose two texts differ: the C# side writes it as
                    // X, as the expected strings show.
                    cSharp.Add(key == "x" ? content.Replace("x", "X") : content);
                }
            }
            return (eqml, string.Concat(cSharp.Cast<string>()));
        }

        [Fact]
        public void Keys_build_the_shown_text_and_a_compilable_expression_with_implied_multiplication()
        {
            // Trace: "2"; x after 2 becomes "*x"; Sin( after x gets "*"; x after "(" gets nothing;
            // ")" is never prefixed.
            var (eqml, cSharp) = Press("2", "x", "Sin(", "x", ")");

            Assert.Equal("2*x*sin(x)", eqml);
            Assert.Equal("2*X*MathCompute.Sin(X)", cSharp);
            // At x = π/2 the expression is 2·(π/2)·sin(π/2) = π, compared to 10 decimal places.
            Assert.Equal(Math.PI, (double)MathCompilerUnit.GetMethod(cSharp).Invoke(null, new object[] { Math.PI / 2 }), 10);
        }

        [Fact]
        public void The_ln_and_power_keys_map_to_their_shown_and_csharp_forms()
        {
            var (lnEqml, ln) = Press("LogTwo(E,", "x", ")");
            Assert.Equal("ln(x)", lnEqml);
            Assert.Equal("MathCompute.LogTwo(System.Math.E,X)", ln);
            // Evaluating at e² gives ln(e²) = 2.
            Assert.Equal(2, (double)MathCompilerUnit.GetMethod(ln).Invoke(null, new object[] { Math.E * Math.E }), 10);

            // The second argument is the parameter typed on the keypad; with "2", the LogTwo key
            // opens a base-2 log in both texts.
            Assert.Equal("log(2,", FunGraphEditHelper.GetEqmlStr("LogTwo(", "2"));
            Assert.Equal("MathCompute.LogTwo(2,", FunGraphEditHelper.GetCsharpStr("LogTwo(", "2"));
            Assert.Equal("pow(x,", FunGraphEditHelper.GetEqmlStr("Pow(X,", ""));
            Assert.Equal("arccot(", FunGraphEditHelper.GetEqmlStr("Acot(", ""));
        }

        [Fact]
        public void An_unfinished_keyboard_expression_is_rejected_until_its_bracket_is_closed()
        {
            var (_, open) = Press("3", "Cos(", "x");
            Assert.Equal("3*MathCompute.Cos(X", open);
            // CanCompile reports false while the bracket opened by the Cos( key is still open.
            Assert.False(open.CanCompile());

            var (_, closed) = Press("3", "Cos(", "x", ")");
            Assert.True(closed.CanCompile());
        }

        [Fact]
        public void The_simple_function_keys_show_their_human_form()
        {
            Assert.Equal("arcsin(x)", FunGraphEditHelper.GetSimpleHumanForm("Asin(X)"));
            Assert.Equal("csc(x)", FunGraphEditHelper.GetSimpleHumanForm("Csc(X)"));
        }

        [Fact]
        public void Digits_point_and_closing_bracket_are_never_prefixed_and_nothing_is_before_the_first_key()
        {
            // '$' is what GetLastChar returns when nothing has been typed, as the next line shows,
            // and nothing is put in front of a key after it.
            Assert.Equal("x", FunGraphEditHelper.AddMultiplyToCompress('$', "x"));
            Assert.Equal('$', FunGraphEditHelper.GetLastChar(new StringCollection { "" }));
            Assert.Equal(")", FunGraphEditHelper.AddMultiplyToCompress('x', ")"));
            Assert.Equal(".", FunGraphEditHelper.AddMultiplyToCompress('2', "."));
            // After a closing bracket an opening one gets a multiplication sign, while an operator
            // after another operator gets none.
            Assert.Equal("*(", FunGraphEditHelper.AddMultiplyToCompress(')', "("));
            Assert.Equal("+", FunGraphEditHelper.AddMultiplyToCompress('+', "+"));
        }
    }
}
