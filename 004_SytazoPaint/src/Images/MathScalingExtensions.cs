/*
 * Scales sizes and rectangles on each axis, turns a relative viewbox into absolute units and
 * rounds a rectangle to whole pixels.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Images
{
    internal static class MathScalingExtensions
    {
        internal static Size ToScaledSize(this Size size, Size scalingFactor)
        {
            return size.ToScaledSize(scalingFactor.Width, scalingFactor.Height);
        }
        internal static Size ToScaledSize(this Size size, double scaleX, double scaleY)
        {
            return new Size(size.Width * scaleX, size.Height * scaleY);
        }
        internal static Rect ToScaledRect(this Rect rect, Size scalingFactor)
        {
            return rect.ToScaledRect(scalingFactor.Width, scalingFactor.Height);
        }
        internal static Rect ToScaledRect(this Rect rect, double scaleX, double scaleY)
        {
            return new Rect(rect.Left * scaleX, rect.Top * scaleY, rect.Width * scaleX, rect.Height * scaleY);
        }
        /// <summary>
        /// The values are fractions of originSize. Example: (0.25,0,0.5,1) on 400x200 gives
        /// (100,0,200,200).
        /// </summary>
        internal static Rect ToAbsoluteViewbox(this Rect relativeViewbox, Size originSize)
        {
            return new Rect(relativeViewbox.Left * originSize.Width, relativeViewbox.Top * originSize.Height, relativeViewbox.Width * originSize.Width, relativeViewbox.Height * originSize.Height);
        }

        /// <summary>
        /// Each component is rounded on its own with Math.Round, which rounds halves to even (2.5
        /// becomes 2). The right edge can therefore differ by one from rounding Left+Width.
        /// </summary>
        internal static Int32Rect ToInt32Rect(this Rect rect)
        {
            return new Int32Rect((int)Math.Round(rect.Left), (int)Math.Round(rect.Top), (int)Math.Round(rect.Width), (int)Math.Round(rect.Height));
        }
    }
}
