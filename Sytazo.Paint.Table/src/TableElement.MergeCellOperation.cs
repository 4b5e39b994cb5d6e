/*
 * Merges a rectangular block of table cells into its top-left cell, and splits such merges apart
 * again. Both directions work on the owner's TableCells grid, indexed [row - 1][column - 1], and
 * on each cell's RowSpan, ColumnSpan, HorizonMerged and VerticalMerged values. A merged-away cell
 * keeps its grid slot but leaves the visual tree. GetCellsIndexBound turns the given cells into
 * the IndexRect that both CanMerge and MergeCells use.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Table
{
    internal class MergeCellOperation : IMergeCellOperator
    {
        private readonly ITableElement _owner;

        public MergeCellOperation(ITableElement table)
        {
            _owner = table;
        }

        #region 合并单元格
        /// <summary>
        /// Accepts two or more cells whose bounding block holds only the given cells and cells
        /// already merged into another; any other cell inside the block rejects the merge.
        /// </summary>
        public bool CanMerge(List<TableCell> cells)
        {
            if (cells.Count <= 1)
            {
                return false;
            }
            IndexRect rect = GetCellsIndexBound(cells);
            // Here i walks columns and j walks rows, and Right and Bottom are exclusive, so Left 2
            // with Right 4 checks columns 2 and 3.
            for (int i = rect.Left - 1; i < rect.Right - 1; i++)
            {
                for (int j = rect.Top - 1; j < rect.Bottom - 1; j++)
                {
                    TableCell cell = _owner.TableCells[j][i];
                    if (!cell.HorizonMerged && !cell.VerticalMerged && !cells.Contains(cell))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void MergeCells(List<TableCell> cells)
        {
            IndexRect rect = GetCellsIndexBound(cells);
            TableCell startMergeCell = _owner.TableCells[rect.Top - 1][rect.Left - 1];
            RichTextSaveInfo resultContent = startMergeCell.CellEditor.GetRichText();
            for (int i = rect.Top - 1; i < rect.Bottom - 1; i++)
            {
                for (int j = rect.Left - 1; j < rect.Right - 1; j++)
                {
                    TableCell tableCell = _owner.TableCells[i][j];
                    if (!Equals(startMergeCell, tableCell) && !tableCell.HorizonMerged && !tableCell.VerticalMerged)
                    {
                        // Text from each other visible cell is appended to the start cell's text,
                        // row by row and left to right; cells that were already merged away are
                        // skipped.
                        resultContent = resultContent.Add(tableCell.CellEditor.GetRichText());
                    }
                    if (i > rect.Top - 1)
                    {
                        tableCell.VerticalMerged = true;
                    }
                    // Each cell stores the span left to the block's end: with Top 2 and Bottom 4
                    // the first row gets RowSpan 2 and the second gets 1, so the start cell spans
                    // the whole block.
                    tableCell.RowSpan = rect.Bottom - i - 1;
                    if (j > rect.Left - 1)
                    {
                        tableCell.HorizonMerged = true;
                    }
                    tableCell.ColumnSpan = rect.Right - j - 1;

                    // Absorbed cells stay in TableCells but leave the visual tree with their text
                    // emptied.
                    if (!Equals(tableCell, startMergeCell) && _owner.IsCellExistAtVisualTree(tableCell))
                    {
                        _owner.RemoveCellFromVisualTree(tableCell);
                        tableCell.CellEditor.Text = "";
                    }
                }
            }
            _owner.UpdateCellLayout(startMergeCell, true);
            startMergeCell.CellEditor.SetRichText(resultContent);
            _owner.UpdateTableBorder();
            _owner.SelectCell(startMergeCell);
        }

        /// <summary>
        /// Computes the bounding block, using spans for the exclusive end: a cell at row 2, column
        /// 3 with ColumnSpan 2 gives Right 5.
        /// </summary>
        private IndexRect GetCellsIndexBound(List<TableCell> cells)
        {
            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = int.MinValue;
            int bottom = int.MinValue;
            foreach (TableCell cell in cells)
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
            return new IndexRect(left, top, right, bottom);
        }
        #endregion

        #region 取消合并单元格
        public bool CanUnmerge(List<TableCell> cells)
        {
            // Unmerging runs on every given cell; it is offered when at least one of them is a merge.
            return cells.Any(cell => !cell.HorizonMerged && !cell.VerticalMerged && (cell.RowSpan > 1 || cell.ColumnSpan > 1));
        }

        public void UnmergeCell(TableCell cell)
        {
            // The bounds are read before the loop because the loop resets spans to 1, including
            // those of the grid entry at the cell's own position.
            int rowMax = cell.Row + cell.RowSpan - 1;
            int columnMax = cell.Column + cell.ColumnSpan - 1;
            for (int i = cell.Row - 1; i < rowMax; i++)
            {
                for (int j = cell.Column - 1; j < columnMax; j++)
                {
                    TableCell newCell = _owner.TableCells[i][j];
                    newCell.VerticalMerged = false;
                    newCell.HorizonMerged = false;
                    newCell.RowSpan = 1;
                    newCell.ColumnSpan = 1;
                    // Every cell in the block, the start cell too, gets a 1 by 1 layout and is
                    // added back to the visual tree.
                    _owner.UpdateCellLayout(newCell, false);
                    _owner.AddCellToVisualTree(newCell);
                }
            }

            for (int i = cell.Row - 1; i < rowMax; i++)
            {
                // RefreshLayout then runs on the first-column cell of each formerly spanned row.
                _owner.TableCells[i][cell.Column - 1].RefreshLayout();
            }

            _owner.UpdateTableBorder();
            _owner.SelectCell(cell);
        }
        #endregion
    }

    /// <summary>
    /// 单元格区域的行列范围：Left 与 Top 为起始列与行（从 1 开始），Right 与 Bottom 为结束后的一列与一行。
    /// 无参构造的各项为 0，表示没有区域。
    /// </summary>
    public class IndexRect
    {
        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }

        public IndexRect()
        {
        }

        public IndexRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
