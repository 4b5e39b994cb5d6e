/*
 * Converts a Point to a StylusPoint with the same X and Y.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    internal static class InkModeExtensions
    {
        public static StylusPoint ToStylusPoint(this Point point)
        {
            return new StylusPoint(point.X, point.Y);
        }
    }
}
