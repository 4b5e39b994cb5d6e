/*
 * Classifies where the caret sits as a set of SpecialCaretPosition flags: first line, last line,
 * before the first character, after the last one. An empty document returns DocumentAll at once.
 * Otherwise the caret's paragraph is looked up, and a caret outside the first and last paragraphs
 * returns DocumentNone with no further checks. The line tests read render data, so the document
 * must already be laid out.
 */
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils.CaretPosition {
    internal static class CaretPositionExtension {
        /// <summary>
        /// Flags combine. In a one-line document with the caret at offset -1 the result is
        /// DocumentTop | DocumentBottom | DocumentStart. A caret in the first paragraph, below its
        /// first line and at neither end, gives DocumentNone.
        /// </summary>
        public static SpecialCaretPosition GetSpecialCaretPositionByCaretOffset(this TextEditor editor) {
            if (CheckIsEmptyDocument(editor)) {
                return SpecialCaretPosition.DocumentAll;
            }

            var caretOffset = GetCaretOffset(editor);
            (bool inNone, bool inDocumentTop, bool inDocumentBottom) =
                GetCaretInDocumentLineInfo(caretOffset, editor);
            if (inNone) {
                return SpecialCaretPosition.DocumentNone;
            }

            bool inDocumentStart = CheckCaretInDocumentStart(caretOffset);
            bool inDocumentEnd = CheckCaretInDocumentEnd(caretOffset, editor);
            var result = SpecialCaretPosition.DocumentNone;
            if (inDocumentTop) {
                result |= SpecialCaretPosition.DocumentTop;
            }

            if (inDocumentBottom) {
                result |= SpecialCaretPosition.DocumentBottom;
            }

            if (inDocumentStart) {
                result |= SpecialCaretPosition.DocumentStart;
            }

            if (inDocumentEnd) {
                result |= SpecialCaretPosition.DocumentEnd;
            }

            return result;
        }

        private static (bool InNone, bool InDocumentTop, bool InDocumentBottom) GetCaretInDocumentLineInfo(
            int caretOffset,
            TextEditor editor) {
            // The caret offset is shifted by one before the paragraph lookup: caret -1, the
            // document start, becomes document offset 0.
            var curPosition = new DocumentOffset(caretOffset + 1);
            var paragraphNode = editor.GetParagraphNodeByDocumentOffset(curPosition);
            var paragraphNumber = GetCaretParagraphNumber(paragraphNode);

            bool atFirstParagraph = paragraphNumber == 1;
            // A single-paragraph document is both first and last, so both line checks below run on
            // it.
            bool atEndParagraph = paragraphNumber == editor.ParagraphCount;
            if (!atFirstParagraph && !atEndParagraph) {
                return (true, false, false);
            }

            var paragraph = editor.RenderManager.GetParagraphByParagraphNumber(paragraphNumber);
            // A missing rendered paragraph or line means layout has not run yet, and both cases
            // throw InvalidOperationException.
            if (paragraph == null) {
                throw new System.InvalidOperationException("应在文档渲染之后，调用该函数");
            }

            var lineRenderData = paragraph.GetLineRenderDataByCaretOffset(editor.CaretInfo.CurrentCaretOffset);
            if (lineRenderData == null) {
                throw new System.InvalidOperationException("应在文档渲染之后，调用该函数");
            }

            bool inDocumentTop = false;
            if (atFirstParagraph) {
                // Top and bottom are decided by equality with the paragraph's first or last
                // rendered line. In a wrapped first paragraph, only a caret on its first line
                // counts as top.
                var targetLineData = paragraph.LineRenderData.First();
                inDocumentTop = lineRenderData.Equals(targetLineData);
            }

            bool inDocumentBottom = false;
            if (atEndParagraph) {
                var targetLineData = paragraph.LineRenderData.Last();
                inDocumentBottom = lineRenderData.Equals(targetLineData);
            }

            return (false, inDocumentTop, inDocumentBottom);
        }

        private static bool CheckCaretInDocumentEnd(int caretOffset, TextEditor editor) {
            // The caret is at the end when it sits after the last character: with CharCount 10,
            // caret offset 9 gives 9 + 1 == 10.
            return caretOffset + 1 == editor.CharCount;
        }

        private static bool CheckCaretInDocumentStart(int caretOffset) {
            return caretOffset == -1;
        }

        private static bool CheckIsEmptyDocument(TextEditor editor) {
            return editor.CharCount == 0;
        }

        private static int GetCaretOffset(TextEditor editor) {
            return editor.CaretInfo.CurrentCaretOffset.Offset;
        }

        private static int GetCaretParagraphNumber(IParagraphSegment paragraphNode) {
            return paragraphNode.ParagraphNumber;
        }
    }
}
