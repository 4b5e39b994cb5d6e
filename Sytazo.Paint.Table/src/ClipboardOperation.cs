/*
 * Undo and redo for a paste into table cells. Two maps are kept, each from an affected cell to its
 * rich text: one from before the paste and one from after. Undo writes the before map back through
 * each cell's editor, and redo writes the after map.
 */
using System.Collections.Generic;

using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格粘贴操作
    /// </summary>
    internal class ClipboardOperation : ElementOperation
    {
        private readonly Dictionary<TableCell, RichTextSaveInfo> _oldText;
        private readonly Dictionary<TableCell, RichTextSaveInfo> _newText;

        /// <inheritdoc />
        public ClipboardOperation(Element element, Dictionary<TableCell, RichTextSaveInfo> oldText, Dictionary<TableCell, RichTextSaveInfo> newText) : base(element)
        {
            _oldText = oldText;
            _newText = newText;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // Only cells present as keys are touched. Both directions pass true as the second
            // argument, so undo and redo set text the same way.
            _oldText.ForEach(x => x.Key.CellEditor.SetRichText(x.Value, true));
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            _newText.ForEach(x => x.Key.CellEditor.SetRichText(x.Value, true));
        }
    }
}
