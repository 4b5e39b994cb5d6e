/*
 * Saved text element: element data plus rich text content from the text editor's storage types.
 */
using Sytazo.Storage;
using Sytazo.Windows.TextEditor.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("Text")]
    public class TextSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember("RichText")]
        public RichTextSaveInfo RichText { get; set; }
    }
}
