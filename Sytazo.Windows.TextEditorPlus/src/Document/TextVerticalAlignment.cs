/*
 * Vertical text alignment; Disabled is a separate value alongside the four real alignments.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    public enum TextVerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
        Disabled
    }
}
