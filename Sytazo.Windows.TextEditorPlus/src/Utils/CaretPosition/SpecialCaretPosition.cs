/*
 * Flags for caret positions at the document's edges. DocumentStart contains DocumentTop's bit and
 * DocumentEnd contains DocumentBottom's bit, so Start.HasFlag(Top) is true.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Utils.CaretPosition
{
    [Flags]
    public enum SpecialCaretPosition
    {
        DocumentNone = 0,
        DocumentStart = DocumentTop | 1 << 4,
        DocumentTop = 1 << 8,
        
        DocumentEnd = DocumentBottom | 1 << 12,
        DocumentBottom = 1 << 16,
        
        DocumentAll = DocumentStart | DocumentEnd
    }
}
