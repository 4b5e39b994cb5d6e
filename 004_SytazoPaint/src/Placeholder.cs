/*
 * Plain runtime description of a layout placeholder: its type and tip text, text alignment and
 * font size, and its location and size.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public class Placeholder
    {
        public PlaceholderType Type { get; set; }
        public string Tips { get; set; }
        public HorizontalAlignment TextHorizontalAlign { get; set; }
        public VerticalAlignment TextVerticalAlign { get; set; }
        public double TextFontSize { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
    }
}
