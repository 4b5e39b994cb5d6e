/*
 * Undoes and redoes splitting merged cells back into single cells. CellInfo carries one cell's
 * spans and merge flags, and optionally its rich text. Before the split, the constructor records
 * the row heights and the CellInfo of every cell inside each selected merged block. Undo restores
 * the heights, re-lays out unmerged cells from the topmost selected row down, reapplies the
 * recorded merge state and clears the selection. Redo demerges each selected cell through the
 * table's merge operation.
 */
using Sytazo.Documents;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    public class CellInfo
    {
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
        public bool HMerged { get; set; }
        public bool VMerged { get; set; }
        /// <summary>
        /// Only the five-argument constructor sets Text; the four-argument one leaves it null.
        /// </summary>
        public Sytazo.Windows.TextEditor.Storage.RichTextSaveInfo Text { get; set; }

        public CellInfo(int rspan, int cspan, bool hmerged, bool vmerged)
        {
            RowSpan = rspan;
            ColumnSpan = cspan;
            HMerged = hmerged;
            VMerged = vmerged;
        }
        public CellInfo(int rspan, int cspan, bool hmerged, bool vmerged, Sytazo.Windows.TextEditor.Storage.RichTextSaveInfo text)
        {
            RowSpan = rspan;
            ColumnSpan = cspan;
            HMerged = hmerged;
            VMerged = vmerged;
            Text = text;
        }
    }
    public class DemergeOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly List<TableCell> _cells;
        private readonly Dictionary<TableCell, CellInfo> _spanInfo;
        private readonly List<double> _rowHeights;
        public DemergeOperation(TableElement table, List<TableCell> cells)
        {
            _table = table;
            _cells = cells;
            _rowHeights = _table.RowHeights.ToList();
            _spanInfo = GetSpanInfos(_cells);
        }

        /// <summary>
        /// Each selected cell is the top-left anchor of a block RowSpan rows by ColumnSpan columns,
        /// starting at its one-based Row and Column. For example, a cell at row 2, column 3
        /// spanning 2 by 2 records TableCells[1][2], [1][3], [2][2] and [2][3], the anchor
        /// included. A cell that lies in two blocks makes Add throw.
        /// </summary>
        private Dictionary<TableCell, CellInfo> GetSpanInfos(List<TableCell> cells)
        {
            var result = new Dictionary<TableCell, CellInfo>();
            foreach (var cell in cells)
            {
                for (int i = 0; i < cell.RowSpan; i++)
                {
                    for (int j = 0; j < cell.ColumnSpan; j++)
                    {
                        var mergedCell = _table.TableCells[i + cell.Row - 1][ j + cell.Column - 1];
                        result.Add(mergedCell,
                            new CellInfo(mergedCell.RowSpan, mergedCell.ColumnSpan, mergedCell.HorizonMerged,
                                mergedCell.VerticalMerged));
                    }
                }
            }
            return result;
        }

        public void Undo()
        {
            _table.RowHeights = _rowHeights.ToList();
            _table.SetSizeFromRowAndColumn();
            SetCellLayout();
            SetToMergeData();
            _table.Splits.RefreshSplit();
            _table.ClearSelectedCells();
        }

        private void SetCellLayout()
        {
            // The loop starts at the topmost selected row because rows above it are untouched, and
            // it skips cells whose merge flags are set.
            for (int i = _cells.Min(x => x.Row) - 1; i < _table.Rows; i++)
            {
                for (var j = 0; j < _table.Columns; j++)
                {
                    var cell = _table.TableCells[i][j];
                    if (!(cell.HorizonMerged || cell.VerticalMerged))
                    {
                        _table.UpdateCellLayout(cell);
                    }
                }
            }
        }

        private void SetToMergeData()
        {
            foreach (var cell in _cells)
            {
                // The block size comes from the spans recorded before the split, not from the
                // cell's current values.
                var mergeInfo = _spanInfo[cell];
                for (int i = 0; i < mergeInfo.RowSpan; i++)
                {
                    for (var j = 0; j < mergeInfo.ColumnSpan; j++)
                    {
                        var mergedCell = _table.TableCells[i + cell.Row - 1][j + cell.Column - 1];
                        mergedCell.RowSpan = _spanInfo[mergedCell].RowSpan;
                        mergedCell.ColumnSpan = _spanInfo[mergedCell].ColumnSpan;
                        mergedCell.HorizonMerged = _spanInfo[mergedCell].HMerged;
                        mergedCell.VerticalMerged = _spanInfo[mergedCell].VMerged;
                        _table.UpdateCellLayout(mergedCell);
                        // The anchor keeps its place on the grid, while every other cell in the
                        // block is covered again and removed from it.
                        if (!mergedCell.Equals(cell))
                        {
                            _table.CellGrid.Children.Remove(mergedCell);
                        }

                    }
                }

            }
        }

        public void Redo()
        {
            _cells.ForEach(x => { _table.MergeOperation.DemergeCell(x); });
        }
    }
}
