/*
 * Undoes and redoes merging a set of selected cells into one. The constructor records the row
 * heights, each selected cell's rich text, and the spans and merge flags of every cell in the
 * rectangle that bounds the selection. Undo reverses the height growth on the live cells, restores
 * the row heights, reapplies the recorded spans across the rectangle, and gives the selected cells
 * back their text and their place on the grid. Redo merges the same cells again through the
 * table's merge operation.
 */
using Sytazo.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Helper;

namespace Sytazo.Paint.Table
{
    public class MergeOperation :IOperation
    {
        private readonly TableElement _table;
        private readonly List<TableCell> _cells;
        private readonly Dictionary<TableCell, Sytazo.Windows.TextEditor.Storage.RichTextSaveInfo> _textSaves;
        private readonly Dictionary<TableCell, CellInfo> _spanInfos;
        private readonly List<double> _rowHeights;
        public MergeOperation(TableElement table, List<TableCell> cells)
        {
            _table = table;
            _cells = cells;
            _rowHeights = table.RowHeights.ToList();
            // The text is keyed by cell, so the list must hold no duplicates or ToDictionary
            // throws.
            _textSaves = _cells.ToDictionary(x => x, x=>x.CellEditor.RichText);
            _spanInfos = GetSpanInfo();
        }

        private Dictionary<TableCell, CellInfo> GetSpanInfo()
        {
            var bound = GetCellsIndexBound(_cells);
            var result = new Dictionary<TableCell, CellInfo>();
            for (var i = bound.Top -1; i < bound.Bottom - 1; i++)
            {
                for (var j = bound.Left - 1; j < bound.Right - 1; j++)
                {
                    var cell = _table.TableCells[i][j];
                    result.Add(cell, new CellInfo(cell.RowSpan, cell.ColumnSpan, cell.HorizonMerged, cell.VerticalMerged));
                }
            }
            return result;
        }

        /// <summary>
        /// Left and Top are the smallest one-based Column and Row, while Right and Bottom are one
        /// past the farthest covered column and row. The loops therefore run over zero-based
        /// indices Top - 1 to Bottom - 2. For example, 1-by-1 cells at (row 2, column 3) and (row
        /// 3, column 4) give left 3, top 2, right 5 and bottom 4, which covers
        /// TableCells[1..2][2..3].
        /// </summary>
        private MergeCellOperation.IndexRect GetCellsIndexBound(List<TableCell> cells)
        {
            var left = int.MaxValue;
            var top = int.MaxValue;
            var bottom = int.MinValue;
            var right = int.MinValue;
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
                if (right < cell.Column + cell.ColumnSpan)
                {
                    right = cell.Column + cell.ColumnSpan;
                }
                if (bottom < cell.Row + cell.RowSpan)
                {
                    bottom = cell.Row + cell.RowSpan;
                }
            }
            return new MergeCellOperation.IndexRect(left, top, right, bottom);
        }

        public void Undo()
        {
            // The offset must be taken before RowHeights is reset, because it compares the saved
            // total height with the current one.
            SetBiggerRowLayout(GetOffsetOfHeight());
            _table.RowHeights = _rowHeights.ToList();
            _table.SetSizeFromRowAndColumn();

            var bound = GetCellsIndexBound(_cells);
            for (var i = bound.Top - 1; i < bound.Bottom - 1; i++)
            {
                for (var j = bound.Left - 1; j < bound.Right - 1; j++)
                {
                    var cell = _table.TableCells[i][j];
                    cell.RowSpan = _spanInfos[cell].RowSpan;
                    cell.ColumnSpan = _spanInfos[cell].ColumnSpan;
                    cell.VerticalMerged = _spanInfos[cell].VMerged;
                    cell.HorizonMerged = _spanInfos[cell].HMerged;
                    // Only the selected cells get their text back and are re-added to the grid;
                    // the other cells in the rectangle receive only their recorded spans and
                    // flags.
                    if (_cells.Contains(cell))
                    {
                        cell.SetTextWithoutChangedEvent(_textSaves[cell]);
                        _table.UpdateCellLayout(cell);
                        if (!_table.CellGrid.Children.Contains(cell))
                        {
                            _table.CellGrid.Children.Add(cell);
                        }
                    }
                   
                }
            }
            _table.ClearSelectedCells();
            _table.Splits.RefreshSplit();
        }

        private double GetOffsetOfHeight()
        {
            var dLength = _table.RowHeights.Sum();
            var sum = _rowHeights.Sum();
            return sum - dLength;
        }

        /// <summary>
        /// bottom - 2 is the zero-based index of the last row in the merged block. Cells in that
        /// row change height by the offset, and cells in each lower row move by it through
        /// Margin.Top, with the right and bottom margins set to zero. For example, if total height
        /// went from 120 to 150, the offset is -30, so that row shrinks by 30 and the rows below
        /// rise by 30.
        /// </summary>
        private void SetBiggerRowLayout(double offset)
        {
            var bottom = _cells.Max(x => x.Row + x.RowSpan);
            for (var i = bottom - 2; i < _table.Rows; i++)
            {
                for (int j = 0; j < _table.Columns; j++)
                {
                    var cell = _table.TableCells[i][j];
                    if (i == bottom - 2)
                    {
                        cell.Height += offset;
                    }
                    else
                    {
                        cell.Margin = new Thickness(cell.Margin.Left, cell.Margin.Top + offset, 0, 0);
                    }
                }
            }
        }

        public void Redo()
        {
            _table.MergeOperation.MergeCells(_cells);
        }
    }
}
