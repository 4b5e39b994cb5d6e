/*
 * Maps a caret to a paragraph through the character after it: caret offset 5 looks up document
 * offset 6.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    public static class ParagraphTreeExtension
    {
        /// <summary>
        /// 获取光标所在的段落，光标偏移是光标前一个字符的偏移，所以取其后一个字符所在的段落
        /// </summary>
        public static ParagraphNode GetParagraphNodeByCaretOffset(this ParagraphTree paragraphTree, CaretOffset caretOffset)
        {
            return paragraphTree.GetParagraphNodeByDocumentOffset(new DocumentOffset(caretOffset.Offset + 1));
        }
    }
}
