/*
 * Holds one set of text formatting values. RichTextElement fills it from a selection in
 * GetSelectionFormat and writes it back to a selection in ApplyFormat.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Texts
{
    public class FormatPainter
    {
        public FormatPainter()
        {
            FontFamily = new FontFamily();
            // The defaults stand for plain text: size 0, black, left aligned, and a transparent
            // background whose Opacity of 0 matches how GetSelectionFormat stores alpha.
            FontSize = 0;
            FontWeight = FontWeights.Normal;
            FontStyle = FontStyles.Normal;
            TextDecorations = new TextDecorationCollection();
            Foreground = new SolidColorBrush(Colors.Black);
            Background = new SolidColorBrush(Colors.Transparent){Opacity = 0};
            Alignment = TextAlignment.Left;
        }

        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public TextAlignment Alignment { get; set; }
    }
}
