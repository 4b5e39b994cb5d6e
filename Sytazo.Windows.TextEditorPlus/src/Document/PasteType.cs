/*
 * Whether pasted content is inserted as plain text or keeps its rich formatting.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    public enum PasteType
    {
        PlainText,

        RichText
    }
}
