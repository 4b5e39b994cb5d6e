/*
 * Holds a snapshot of one table cell for the undo operations. It keeps the row and column spans,
 * the two merged flags, and either the cell's background or its rich text, depending on which
 * constructor is used.
 */
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 单元格信息
    /// </summary>
    public class CellInfo
    {
        public Brush Background { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public bool HMerged { get; set; }
        public bool VMerged { get; set; }
        public RichTextSaveInfo Text { get; set; }

        public CellInfo(int rspan, int cspan, bool hmerged, bool vmerged, Brush background)
        {
            // A frozen brush is kept as it is, and an unfrozen one is cloned, so later changes to
            // the cell's brush do not alter the snapshot. A null brush stays null.
            Background = background?.IsFrozen == true ? background : background?.Clone();
            RowSpan = rspan;
            ColumnSpan = cspan;
            HMerged = hmerged;
            VMerged = vmerged;
        }

        /// <summary>
        /// This overload sets Text and leaves Background null.
        /// </summary>
        public CellInfo(int rspan, int cspan, bool hmerged, bool vmerged, RichTextSaveInfo text)
        {
            RowSpan = rspan;
            ColumnSpan = cspan;
            HMerged = hmerged;
            VMerged = vmerged;
            Text = text;
        }
    }
}
