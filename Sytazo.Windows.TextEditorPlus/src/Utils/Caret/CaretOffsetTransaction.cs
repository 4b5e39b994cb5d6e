/*
 * Captures the caret offset at the start of an edit and, on Commit, pairs it with the editor's
 * current offset to produce a CaretOffsetOperation.
 */
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils.Caret {
    public class CaretOffsetTransaction {
        private readonly CaretOffset _oldCaretOffset;
        private readonly TextEditor _textEditor;

        internal CaretOffsetTransaction(TextEditor textEditor, CaretOffset caretOffset) {
            this._textEditor = textEditor;
            this._oldCaretOffset = caretOffset;
        }

        /// <summary>
        /// Can be called more than once; each call reads the caret again and returns a new
        /// operation with the same starting offset.
        /// </summary>
        public CaretOffsetOperation Commit() {
            var newCaretOffset = _textEditor.CaretInfo.CurrentCaretOffset;
            return new CaretOffsetOperation(_textEditor, _oldCaretOffset, newCaretOffset);
        }
    }
}
