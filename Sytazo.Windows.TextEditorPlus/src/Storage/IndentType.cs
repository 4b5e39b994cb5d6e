/*
 * Indent kinds; IndentChar and HangingIndent are aliases of Hanging, and FirstLineChar is an alias
 * of FirstLine.
 */
namespace Sytazo.Windows.TextEditorPlus.Storage
{
    public enum IndentType
    {
        Hanging,
        FirstLine,
        None,
        IndentChar = Hanging,
        HangingIndent = Hanging,
        FirstLineChar = FirstLine
    }
}
