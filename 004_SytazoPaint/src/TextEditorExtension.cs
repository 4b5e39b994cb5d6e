/*
 * Describes where the caret sits in a text editor as combined CaretPosition flags. Start and end
 * are judged by character offset, and top and bottom by rendered text line.
 */
using System;
using System.Linq;
using System.Windows.Media.TextFormatting;
using Sytazo.Mathematics;
using Sytazo.Windows.TextEditor;

namespace Sytazo.Paint
{
    public static class TextEditorExtension
    {
        public static CaretPosition GetCaretPosition(this TextEditor editor)
        {
            // DocumentCenter is the starting value, and the edge flags are OR'ed onto it.
            var result = CaretPosition.DocumentCenter;
            int caretLogicalOffset = editor.TextArea.Caret.Offset;

            if (caretLogicalOffset == 0)
            {
                result |= CaretPosition.DocumentStart;
            }

            // In an empty document the offset 0 equals the length 0, so both DocumentStart and
            // DocumentEnd are set.
            if (caretLogicalOffset == editor.Document.TextLength)
            {
                result |= CaretPosition.DocumentEnd;
            }
            
            var line = editor.TextArea.TextView.GetVisualLineByLineNumber(editor.TextArea.Caret.Line);
            // A visual line can wrap into several text lines; the vertical center of the caret
            // picks the one it is on.
            var textLine = line.GetTextLineByVisualYPosition(editor.TextArea.Caret.CaretBounds.Center().Y);

            // Top and bottom are judged against the first and last text lines in
            // TextView.VisualLines, so a single-line document gets both flags.
            if (textLine.Equals(editor.TextArea.TextView.VisualLines.First().TextLines.First()))
            {
                result |= CaretPosition.DocumentTop;
            }

            if (textLine.Equals(editor.TextArea.TextView.VisualLines.Last().TextLines.Last()))
            {
                result |= CaretPosition.DocumentBottom;
            }

            return result;
        }
    }
}
