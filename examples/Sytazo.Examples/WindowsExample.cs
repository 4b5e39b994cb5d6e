/*
 * Turns the command line into one of two Sytazo.Windows demonstrations that need no window. The
 * first feeds a down, any moves and an up to a tap/drag converter, which prints each gesture it
 * recognises. The second splits an affine matrix into a scale, a rotation about the centre of a
 * given size, and a translation. Run wraps RunCore so that a FormatException from parsing prints
 * its message and returns 1. A finished command returns 0, and unrecognised arguments print the
 * usage and return 2.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Examples
{
    /// <summary>
    /// Runs the device-neutral jobs of Sytazo.Windows that need no window:
    /// telling a tap from a drag, and splitting a transform into scale, rotation and translation.
    /// </summary>
    public static class WindowsExample
    {
        public static int Run(string[] args)
        {
            try
            {
                return RunCore(args);
            }
            catch (FormatException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }

        private static int RunCore(string[] args)
        {
            if (args.Length >= 4 && args[0] == "drag")
            {
                // drag <mouse,touch,stylus tolerances> <mouse|touch|stylus> <x,y of down> [x,y of moves...] <x,y of up>
                var tolerance = (DeviceInputDoubleDifferentialValue)new DeviceInputDoubleDifferentialValueConverter().ConvertFrom(null, CultureInfo.InvariantCulture, args[1]);
                // Any device word other than "mouse" or "stylus" falls through to the touch
                // tolerance.
                var limit = args[2] == "mouse" ? tolerance.Mouse : args[2] == "stylus" ? tolerance.Stylus : tolerance.Touch;
                // Every argument after the device word is a point: the first is the down and the
                // last is the up.
                var points = args.Skip(3).Select(p => Point.Parse(p)).ToArray();
                var converter = new DownMoveUpToDragTapEventConverter(
                    (o, c) => Console.WriteLine($"tap at {o} (up at {c})"),
                    (o, c, v, l) => Console.WriteLine($"drag started at {o}"),
                    (o, c, v, l) => Console.WriteLine($"drag to {c}: {v} from the start, {l} since the last"),
                    (o, c, v, l) => Console.WriteLine($"drag completed at {c}: {v} from the start"));
                Console.WriteLine($"{args[2]} tolerance {limit}");
                converter.Down(points[0], limit);
                // The moves are the points between the first and the last. With 4 points,
                // points[1] and points[2] are moves. With exactly 4 arguments there is one point,
                // Take(-1) yields nothing, and points[0] is both the down and the up.
                foreach (var point in points.Skip(1).Take(points.Length - 2))
                {
                    converter.Move(point);
                }

                converter.Up(points[points.Length - 1]);
                return 0;
            }

            // The command name plus eight numbers: six matrix entries, then the width and height
            // whose centre the rotation is taken about.
            if (args.Length == 9 && args[0] == "split")
            {
                // split m11 m12 m21 m22 offsetX offsetY width height
                var v = args.Skip(1).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                var (scale, angle, translate) = TransformMatrix.MatrixToGroup(new Matrix(v[0], v[1], v[2], v[3], v[4], v[5]),
                    TransformMatrix.Centers.ScaleAtZeroRotateAtCenter(new Size(v[6], v[7])));
                Console.WriteLine($"scale {scale}, rotate {angle:0.###} degrees about the centre, then translate {translate}");
                return 0;
            }

            Console.WriteLine("usage: windows drag <mouse,touch,stylus tolerances> <mouse|touch|stylus> <x,y>... | windows split m11 m12 m21 m22 dx dy width height");
            return 2;
        }
    }
}
