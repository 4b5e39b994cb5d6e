/*
 * Horizontal text alignment; Disabled is a separate value alongside the four real alignments.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    public enum TextHorizontalAlignment
    {
        Left,
        Right,
        Center,
        Justify,
        Disabled
    }
}
