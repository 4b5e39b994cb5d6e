/*
 * Measures the Size of a string for a font given by family name, style, weight and size.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    public interface ITextCharacterSizeBuilderProvider
    {
        Size GetTextSize(string text, string fontFamily, FontStyle fontStyle, FontWeight fontWeight, double fontSize);
    }
}
