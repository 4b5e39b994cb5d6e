/*
 * Undo step that sets the editor's current caret offset to one of two captured values: Undo writes
 * back the old offset and Redo writes the new one, so repeated calls just reassign the same value.
 */
using Sytazo.Documents;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils.Caret {
    public class CaretOffsetOperation : IOperation {
        private readonly TextEditor _textEditor;
        private readonly CaretOffset _oldCaretOffset;
        private readonly CaretOffset _newCaretOffset;

        /// <summary>
        /// CaretOffsetTransaction.Commit builds this, passing the offset it captured at the start
        /// and the one current at commit.
        /// </summary>
        internal CaretOffsetOperation(TextEditor editor, CaretOffset oldCaretOffset, CaretOffset newCaretOffset) {
            _textEditor = editor;
            _oldCaretOffset = oldCaretOffset;
            _newCaretOffset = newCaretOffset;
        }

        public void Undo() {
            _textEditor.CaretInfo.CurrentCaretOffset = _oldCaretOffset;
        }

        public void Redo() {
            _textEditor.CaretInfo.CurrentCaretOffset = _newCaretOffset;
        }
    }
}
