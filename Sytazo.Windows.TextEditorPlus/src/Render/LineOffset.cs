/*
 * Pairs a line-relative offset with its document offset, and both constructors give DocumentOffset
 * as line start plus Offset. For example, offset 3 on a line starting at 112 gives 115, whichever
 * argument order is used.
 */
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render {
    internal readonly struct LineOffset {
        public LineOffset(int offset, int lineStartOffset) {
            Offset = offset;
            DocumentOffset = new DocumentOffset(offset + lineStartOffset);
        }

        public LineOffset(DocumentOffset documentOffset, int offset) {
            DocumentOffset = new DocumentOffset(documentOffset + offset);
            Offset = offset;
        }
        /// <summary>
        /// 文档偏移量
        /// </summary>
        public DocumentOffset DocumentOffset { get; }
        /// <summary>
        /// 段落内偏移量
        /// </summary>
        public int Offset { get; }
    }
}
