/*
 * Undo and redo for merging a group of table cells. The constructor snapshots row heights and
 * column widths, and the rich text of each selected cell. It also snapshots the span, merge flags
 * and background of every cell inside the selection's bounding rectangle. Undo restores sizes,
 * spans, merge flags and text, re-adds the selected cells to the visual tree and re-lays out
 * unmerged cells. Redo reapplies the merge through the table's merge operation. The column widths
 * present on the first undo are kept so that redo can put them back before merging again.
 */
using System.Collections.Generic;
using System.Linq;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows.TextEditorPlus.Storage;

using static Sytazo.Paint.Table.TableDataExtension;
using static Sytazo.Paint.Table.TableExtension;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 合并表格
    /// </summary>
    public class MergeOperation : ElementOperation
    {
        /// <summary>
        /// 元素
        /// </summary>
        private readonly ITableElement _table;

        /// <summary>
        /// 选中内容
        /// </summary>
        private readonly List<TableCell> _cells;

        /// <summary>
        /// 存储所有单元格的文本
        /// </summary>
        private readonly Dictionary<TableCell, RichTextSaveInfo> _cellsTextDictionary;

        /// <summary>
        /// 保存之后将要合并的表格的跨行跨列等信息
        /// </summary>
        private readonly Dictionary<TableCell, CellInfo> _cellSpanInfo;

        /// <summary>
        /// 原始行
        /// </summary>
        private readonly List<double> _originHeights;

        /// <summary>
        /// 原始列
        /// </summary>
        private readonly List<double> _originWidths;

        /// <summary>
        /// 新的列(undo中重置)
        /// </summary>
        private List<double>? _newTableColumns;

        /// <summary>
        /// 表格左上角的单元格是否可删除
        /// </summary>
        private bool _originCanBeDeleted;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MergeOperation(ITableElement table, List<TableCell> cells) : base((Element)table)
        {
            _table = table;
            _cells = cells;
            _originHeights = table.RowHeights.ToList();
            _originWidths = table.ColumnWidths.ToList();
            _cellsTextDictionary = _cells.ToDictionary(x => x, x => x.CellEditor.GetRichText());
            // Must run after _cells is set, since it reads the selection's bound; it also fills
            // _originCanBeDeleted as a side effect.
            _cellSpanInfo = GetSpanInfo();
        }

        /// <summary>
        /// 获取单元格的跨行跨列等信息
        /// </summary>
        private Dictionary<TableCell, CellInfo> GetSpanInfo()
        {
            // The bound is one-based with Right and Bottom exclusive. For example, a cell at row
            // 2, column 3 spanning two columns gives Left 3, Right 5, so j visits list indices 2
            // and 3.
            var bound = GetCellsIndexBound(_cells);
            _originCanBeDeleted = _table.TableCells[bound.Top - 1][bound.Left - 1].IsErasable;
            var dict = new Dictionary<TableCell, CellInfo>();
            for (var i = bound.Top - 1; i < bound.Bottom - 1; ++i)
            {
                for (var j = bound.Left - 1; j < bound.Right - 1; ++j)
                {
                    var cell = _table.TableCells[i][j];
                    dict.Add(cell, new CellInfo(cell.RowSpan, cell.ColumnSpan, cell.HorizonMerged, cell.VerticalMerged, cell.Background));
                }
            }

            return dict;
        }

        /// <summary>
        /// 获取有合并的单元格内容区域的索引范围
        /// </summary>
        /// <param name="cells">单元格</param>
        /// <returns>范围</returns>
        private IndexRect GetCellsIndexBound(List<TableCell> cells)
        {
            // Starting from the int extremes lets the first cell set all four edges.
            var left = int.MaxValue;
            var top = int.MaxValue;
            var right = int.MinValue;
            var bottom = int.MinValue;

            foreach (var cell in cells)
            {
                if (left > cell.Column)
                {
                    left = cell.Column;
                }

                if (top > cell.Row)
                {
                    top = cell.Row;
                }

                // Right and Bottom take the largest start plus span, so the rect covers every
                // spanned cell. For example, cells (row 1, col 1) and (row 2, col 3, two columns
                // wide) give Left 1, Top 1, Right 5, Bottom 3.
                if (right < cell.Column + cell.ColumnSpan)
                {
                    right = cell.Column + cell.ColumnSpan;
                }

                if (bottom < cell.Row + cell.RowSpan)
                {
                    bottom = cell.Row + cell.RowSpan;
                }
            }

            return new IndexRect(left, top, right, bottom);
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            _table.RowHeights = _originHeights.ToList();
            // The widths present before the first undo are the merged layout's widths. ??= keeps
            // that first capture, so later undos do not replace it with restored widths; OnRedo
            // reads it.
            _newTableColumns ??= _table.ColumnWidths.ToList();
            _table.ColumnWidths = _originWidths.ToList();
            _table.SetSizeFromRowAndColumn();
            // Every cell visited below is looked up in _cellSpanInfo, so each must be one of the
            // cells captured by GetSpanInfo in the constructor.
            var bound = GetCellsIndexBound(_cells);
            for (var i = bound.Top - 1; i < bound.Bottom - 1; ++i)
            {
                for (var j = bound.Left - 1; j < bound.Right - 1; ++j)
                {
                    var cell = _table.TableCells[i][j];
                    cell.RowSpan = _cellSpanInfo[cell].RowSpan;
                    cell.ColumnSpan = _cellSpanInfo[cell].ColumnSpan;
                    cell.VerticalMerged = _cellSpanInfo[cell].VMerged;
                    cell.HorizonMerged = _cellSpanInfo[cell].HMerged;
                    // Only the selected cells get their text back and are re-added to the visual
                    // tree; other cells in the rect only regain spans and flags.
                    if (_cells.Contains(cell))
                    {
                        cell.SetTextWithoutChangedEvent(_cellsTextDictionary[cell]);
                        _table.AddCellToVisualTree(cell);
                    }
                }
            }

            // Cells flagged as merged horizontally or vertically are skipped. Every other cell in
            // the whole table gets its layout updated, with false as the second argument.
            _table.TableCells.ForEach(x => x.ForEach(y =>
            {
                if (!y.HorizonMerged && !y.VerticalMerged)
                {
                    _table.UpdateCellLayout(y, false);
                }
            }));
            _table.ClearSelectedCells();
            _table.UpdateTableBorder();
            // Set last, after layout and border updates, so the top-left cell of the bound ends
            // with the erasable flag it had before the merge.
            _table.TableCells[bound.Top - 1][bound.Left - 1].IsErasable = _originCanBeDeleted;
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // On the first redo _newTableColumns is still null and the current widths stay. After
            // any undo, the widths captured then are reassigned before arranging and merging.
            _table.ColumnWidths = _newTableColumns?.ToList() ?? _table.ColumnWidths;
            _table.ArrangeTableCells();
            _table.TableConfigure.MergeOperation.MergeCells(_cells);
        }
    }
}
