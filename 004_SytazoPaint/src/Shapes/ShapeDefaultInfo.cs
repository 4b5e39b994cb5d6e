/*
 * Holds shared static drawing defaults: fill and stroke brushes, a stroke brush for free shapes,
 * settable reference values for shape and font styling, and a few dash patterns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Shapes
{
    public static class ShapeDefaultInfo
    {
        public readonly static SolidColorBrush DefaultFill = new SolidColorBrush(Color.FromRgb(92, 129, 204));
        public readonly static SolidColorBrush DefaultStroke = new SolidColorBrush(Color.FromRgb(92, 129, 204));               
    }

    public static class FreeShapeInfo
    {
        public static readonly SolidColorBrush FreeStroke = new SolidColorBrush(Color.FromRgb(48, 90, 174));
    }

    public static class ShapeReferenceInfo
    {
        public static Brush Fill { get; set; } = null;

        /// <summary>
        /// This starts as NaN, which is never equal to itself, so it has to be tested with
        /// double.IsNaN rather than ==.
        /// </summary>
        public static double StrokeThickness { get; set; } = Double.NaN;

        public static Brush Stroke { get; set; } = null;

        public static LineType LineType { get; set; } = LineType.None;

        public static double FontSize { get; set; }

        public static Brush FontForeground { get; set; }

        public static string FontFamily { get; set; }


    }

    public static class DashCollection
    {
        /// <summary>
        /// Used as a stroke dash array, each collection alternates dash and gap lengths in
        /// multiples of the stroke thickness; the empty Normal collection gives a solid line.
        /// </summary>
        public readonly static DoubleCollection Normal = new DoubleCollection();

        public readonly static DoubleCollection Dash = new DoubleCollection() { 2, 2 };

        public readonly static DoubleCollection DotDash = new DoubleCollection() { 5, 3 };

        public readonly static DoubleCollection LongDash = new DoubleCollection() { 10, 2, 2, 2 };
    }
}
