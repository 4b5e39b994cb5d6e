/*
 * Provides extension methods that build a whole-document segment or selection from the
 * CharsManager character count. Each TextEditor overload forwards to its DocumentManager overload.
 */
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus
{
    public static class TextEditorSelectionExtensions
    {
        public static ISegment GetAllDocumentTextSegment(this TextEditor textEditor)
        {
            return GetAllDocumentTextSegment(textEditor.DocumentManager);
        }
        public static ISegment GetAllDocumentTextSegment(this DocumentManager documentManager)
        {

            var textLength = documentManager.CharsManager.CharCount;
            // The segment starts at 0 and has length CharCount. For 10 characters, it spans
            // offsets 0 to 10.
            return new SimpleSegment(0, textLength);
        }

        public static Selection GetAllDocumentSelection(this TextEditor textEditor)
        {
            return GetAllDocumentSelection(textEditor.DocumentManager);
        }
        public static Selection GetAllDocumentSelection(this DocumentManager documentManager)
        {
            var documentLength = documentManager.CharsManager.CharCount;
            // Unlike the segment, the end caret is CharCount - 1. For 10 characters, the selection
            // ends at offset 9.
            return new Selection(CaretOffset.Default,new CaretOffset() { Offset = documentLength-1});
        }
    }


}
