using System;
using System.Globalization;
using System.Linq;
using Sytazo.EasiNote.FunctionDraw;
using Sytazo.EasiNote.Utils;

namespace Sytazo.Examples
{
    /// <summary>
    /// The function plotter's sampling (Sytazo.EasiNote.FunctionDraw): checks a C# expression of X as the math keyboard's OK does, then
    /// samples it over [min, max] at the interval, as the coordinate system does before drawing; "-" marks a break.
    /// </summary>
    public static class FunctionDrawExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1 && args.Length != 4)
            {
                Console.WriteLine("usage: funcdraw <expression of X> [min max interval], e.g. funcdraw \"MathCompute.Sin(X)*2\" -3 3 0.5");
                return 2;
            }
            if (!args[0].CanCompile())
            {
                Console.WriteLine("the expression does not compile");
                return 1;
            }
            var numbers = args.Skip(1).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            var calculating = new Calculating
            {
                Express = args[0],
                MinValueX = numbers.Length > 0 ? numbers[0] : -5,
                MaxVauleX = numbers.Length > 0 ? numbers[1] : 5,
                Interval = numbers.Length > 0 ? numbers[2] : 0.5,
                MinValueY = -10,
                MaxValueY = 10
            };
            // As the coordinate settings' IntervalValueValidationRule: (0, 200]; Calculating refuses 0 or less.
            if (!(calculating.Interval > 0 && calculating.Interval <= 200))
            {
                Console.WriteLine("the interval must be more than 0 and at most 200");
                return 2;
            }
            foreach (var point in calculating.CalculatAction())
            {
                Console.WriteLine(point.IsBreak ? "-" : point.ToString());
            }
            return 0;
        }
    }
}
