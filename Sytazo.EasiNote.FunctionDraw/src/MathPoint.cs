/*
 * A sampled curve coordinate whose IsBreak flag marks a gap in the curve rather than a point to
 * draw. ToString writes "x,y" with the invariant culture, the form that path markup expects.
 */
using System.Globalization;

namespace Sytazo.EasiNote.FunctionDraw
{
    public class MathPoint
    {
        public MathPoint(double x, double y, bool isBreak = false)
        {
            X = x;
            Y = y;
            IsBreak = isBreak;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public bool IsBreak { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
