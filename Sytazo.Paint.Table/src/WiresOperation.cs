/*
 * Inserts and deletes table rows and columns on an owning table element. It keeps the owner's cell
 * grid (a list of rows, each a list of cells), row heights, column widths, sort order, merge spans
 * and visual tree in step. Row and column numbers passed in and stored on cells are 1-based, so
 * list positions are the number minus one. Each public operation builds or adjusts cells, changes
 * the lists, renumbers and shifts the cells that follow, then refreshes borders and the decorator
 * layout. The span helpers run before the lists change because they index rows and columns by
 * their old positions.
 */
using Sytazo.Windows.TextEditorPlus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格组件的行列增减操作。
    /// </summary>
    internal class WiresOperation : IWiresOperator
    {
        #region Private Members

        /// <summary>
        /// All table state lives on the owner. This class keeps none of its own, so every call
        /// reads and writes the owner's lists directly.
        /// </summary>
        private readonly ITableElement _owner;

        #endregion

        #region Ctor

        public WiresOperation(ITableElement owner)
        {
            _owner = owner;
        }

        #endregion

        #region Interface Members

        /// <summary>
        /// row is the 1-based position the new row will take, and the row now there and all below
        /// it move down. Inserting above row 3 passes 3 and copies text formatting from row 3;
        /// inserting below row 3 passes 4 and also copies from row 3.
        /// </summary>
        public void InsertRow(int row, double height, CellPosition position)
        {
            if (position != CellPosition.Top && position != CellPosition.Bottom)
            {
                throw new ArgumentException("别闹了，只能上下插入行。");
            }

            var rowHeight = height;

            int insertRow = row;
            bool isTop = position == CellPosition.Top;
            // The returned height can be larger than the one passed in when a reference cell was
            // merged and its text needs more room.
            var (newRowCells, newHeight) = CreateDefaultCellsOfRow(insertRow, _owner.ColumnCount, rowHeight, isTop);
            rowHeight = newHeight;

            // A vertical merge can pass through the new row only when a row already sits at the
            // insertion position. Appending below the last row skips this step.
            if (insertRow <= _owner.RowCount)
                newRowCells = SetRowCellsSpanFromNext(_owner.TableCells[insertRow - 1], newRowCells, rowHeight);

            // Insertion comes after the span copy, which still indexes the old grid, and before
            // UpdateTableWhenAddRow, which renumbers the rows that follow.
            _owner.TableCells.Insert(insertRow - 1, newRowCells);
            // The sort order is keyed by the Id of the row's first cell, and DeleteRowFromRow
            // removes it by the same key.
            _owner.SortManager.InsertSrcOrder(insertRow - 1, newRowCells.First().Id);
            _owner.RowHeights.Insert(insertRow - 1, rowHeight);

            UpdateTableWhenAddRow(rowHeight, insertRow, newRowCells);
            _owner.RefreshDecoratorLayout();
        }

        /// <summary>
        /// insertColumn is the 1-based position the new column will take, as in InsertRow. The
        /// width is settled first because the new cells are created with the returned width.
        /// </summary>
        public void InsertColumn(int insertColumn, double columnWidth, CellPosition position)
        {
            if (position != CellPosition.Left && position != CellPosition.Right)
            {
                throw new ArgumentException("别闹了，只能左右插入列。");
            }
            bool isLeft = position == CellPosition.Left;
            columnWidth = SetColumnWidthsWhenInsert(insertColumn, columnWidth, isLeft);
            var newCellCells = CreateDefaultCellsOfColumn(insertColumn, _owner.RowCount, columnWidth, isLeft);
            // The span copy runs only when insertColumn is below ColumnCount. It reads the column
            // currently at the insertion index, which will move right.
            if (insertColumn < _owner.ColumnCount)
            {
                var curColumn = _owner.TableCells.Select(x => x[insertColumn - 1]).ToList();
                newCellCells = SetColumnCellsSpanFromNext(curColumn, newCellCells, columnWidth);
            }

            // newCellCells holds one cell per row in row order, and each cell goes into its row at
            // the same index.
            for (int i = 0; i < _owner.RowCount; i++)
            {
                _owner.TableCells[i].Insert(insertColumn - 1, newCellCells[i]);
            }

            UpdateTableWhenAddColumn(insertColumn);
            _owner.RefreshDecoratorLayout();
        }

        /// <summary>
        /// For a slide element, the passed width is split over ColumnCount + 1 columns, and that
        /// share goes to SetTableRowAndColumnDataFromOffset as a negative offset. For example,
        /// width 600 with 3 columns passes -150. The new column then takes the width of the
        /// neighbour it is inserted beside. Otherwise the passed width is used unchanged.
        /// </summary>
        private double SetColumnWidthsWhenInsert(int insertColumn, double width, bool isLeft)
        {
            if (_owner.IsSlideElement)
            {
                //总宽度平分，等分后得到新宽度
                double newWidth = width / (_owner.ColumnCount + 1);
                _owner.SetTableRowAndColumnDataFromOffset(-newWidth, 0);
                // Left insertion reads the column now at the insertion index; right insertion
                // reads the one before it, at index insertColumn - 2.
                width = isLeft ? _owner.ColumnWidths[insertColumn - 1] : _owner.ColumnWidths[insertColumn - 2];
            }

            _owner.ColumnWidths.Insert(insertColumn - 1, width);
            return width;
        }

        /// <summary>
        /// Cells after the new column are renumbered first, so sizing and per-cell layout see the
        /// final column numbers. Covered merged cells are skipped and not added to the visual tree.
        /// </summary>
        private void UpdateTableWhenAddColumn(int column)
        {
            UpdateCellsWhenColumnChanged(column, 1);
            _owner.SetSizeFromRowAndColumn();
            _owner.TableCells.ForEach(x => x.ForEach(y =>
            {
                if (y.HorizonMerged || y.VerticalMerged)
                    return;
                _owner.UpdateCellLayout(y);
                _owner.AddCellToVisualTree(y);
            }));
            _owner.SetDefauleTableCellBorderOfColumn(column);
            _owner.UpdateTableBorder();
            _owner.RefreshFocusRectangle();
        }

        /// <summary>
        /// 设置插入行的分列情况。
        /// </summary>
        private List<TableCell> SetRowCellsSpanFromNext(List<TableCell> nextRow, List<TableCell> curRow, double rowHeight)
        {
            // Wherever the row below is covered by a vertical merge, the new cell also becomes
            // covered. It takes that cell's RowSpan plus one and its horizontal merge state, so
            // the merge grows over the new row.
            for (int i = 0; i < nextRow.Count; i++)
            {
                if (nextRow[i].VerticalMerged)
                {
                    curRow[i].VerticalMerged = true;
                    curRow[i].RowSpan = nextRow[i].RowSpan + 1;
                    curRow[i].HorizonMerged = nextRow[i].HorizonMerged;
                    curRow[i].ColumnSpan = nextRow[i].ColumnSpan;

                    // Walks upward from the row just above the insertion point; Row still holds
                    // the old number, so Row - 2 is that row's list index. It adds one to RowSpan
                    // on each cell until it meets one with RowSpan of 1 or less. Cells there that
                    // are not themselves covered also grow by the new row's height.
                    for (int row = nextRow[i].Row - 2; row >= 0; row--)
                    {
                        if (_owner.TableCells[row][i].RowSpan <= 1)
                            break;
                        _owner.TableCells[row][i].RowSpan += 1;
                        if (!_owner.TableCells[row][i].VerticalMerged)
                            _owner.TableCells[row][i].Height += rowHeight;
                    }
                }
            }
            return curRow;
        }

        private List<TableCell> SetColumnCellsSpanFromNext(List<TableCell> nextColumn, List<TableCell> curColumn, double columnWidth)
        {
            for (int i = 0; i < nextColumn.Count; i++)
            {
                // The same rule as for rows, turned sideways. Horizontal merges through the column
                // at the insertion point widen by one column, and uncovered cells to the left grow
                // by columnWidth.
                if (nextColumn[i].HorizonMerged)
                {
                    curColumn[i].HorizonMerged = true;
                    curColumn[i].ColumnSpan = nextColumn[i].ColumnSpan + 1;
                    curColumn[i].VerticalMerged = nextColumn[i].VerticalMerged;
                    curColumn[i].RowSpan = nextColumn[i].RowSpan;

                    for (int colum = nextColumn[i].Column - 2; colum >= 0; colum--)
                    {
                        TableCell cell = _owner.TableCells[i][colum];
                        if (cell.ColumnSpan <= 1)
                            break;
                        cell.ColumnSpan += 1;
                        if (!cell.HorizonMerged)
                            cell.CellWidth += columnWidth;
                    }
                }
            }
            return curColumn;
        }

        private (List<TableCell>, double) CreateDefaultCellsOfRow(int row, int columns, double rowHeight, bool isTop)
        {
            List<TableCell> newRows = new List<TableCell>();
            // The reference row for copying text formatting is the row now at the insertion
            // position when inserting above, and the row before it when inserting below. The - 1
            // on the next lines turns it into a list index.
            var refRowIndex = (isTop) ? row : (row - 1);
            var mergeIndex = new List<int>();
            for (int i = 0; i < columns; i++)
            {

                // Each new cell starts with its column's current width and the requested height.
                var cell = _owner.CreateCell(_owner.ColumnWidths[i], rowHeight, row, i + 1);
                var refCell = _owner.TableCells[refRowIndex - 1][i];
                // When the reference cell is part of a merge, formatting comes from the merge's
                // start cell, resolved first through the vertical merge and then the horizontal
                // one. The position is also noted for the height check.
                if (refCell.HorizonMerged || refCell.VerticalMerged || refCell.RowSpan > 1)
                {
                    mergeIndex.Add(i);
                    if (refCell.VerticalMerged)
                        refCell = _owner.FindVerticalMergeStartCell(refCell.Row, refCell.Column);
                    if (refCell.HorizonMerged)
                        refCell = _owner.FindHorizonMergeStartCell(refCell.Row, refCell.Column);
                }
                TableExtension.CopyTextEditorPropertyFromSourceCell(cell, refCell);

                newRows.Add(cell);
            }

            if (mergeIndex.Count > 0)
            {
                rowHeight = GetAndRefreshRowHight(rowHeight, newRows, mergeIndex);
            }
            return (newRows, rowHeight);
        }

        private double GetAndRefreshRowHight(double rowHeight, List<TableCell> cells, List<int> mergeIndex)
        {
            // Only cells at merged reference positions are measured, and the row grows to the
            // tallest text height plus CellVPadding. With rowHeight 40, CellVPadding 24 and a text
            // height of 30, the row becomes 54, and every new cell gets Height and MinHeight 54.
            // If no text is taller, the cells keep their created height.
            bool isBigger = false;
            foreach (var index in mergeIndex)
            {
                TableCell cell = cells[index];
                double editorHeight = GetCellEditorHeight(cell);

                if (editorHeight + _owner.CellVPadding > rowHeight)
                {
                    rowHeight = editorHeight + _owner.CellVPadding;
                    isBigger = true;
                }
            }

            if (isBigger)
            {
                foreach (var cell in cells)
                {
                    ((FrameworkElement)cell).Height = rowHeight;
                    ((FrameworkElement)cell).MinHeight = rowHeight;
                }
            }

            return rowHeight;
        }

        private List<TableCell> CreateDefaultCellsOfColumn(int column, int rows, double columnWidth, bool isLeft)
        {
            List<TableCell> newCells = new List<TableCell>();
            // Mirrors CreateDefaultCellsOfRow for columns. The column now at the insertion
            // position is the reference for left insertion, and the one before it for right
            // insertion. Cells get the new column width and their row's current height.
            var refColumnIndex = (isLeft) ? column : (column - 1);
            var mergeIndex = new List<int>();
            for (int i = 0; i < rows; i++)
            {
                var cell = _owner.CreateCell(columnWidth, _owner.RowHeights[i], i + 1, column);

                var refCell = _owner.TableCells[i][refColumnIndex - 1];
                if (refCell.HorizonMerged || refCell.VerticalMerged || refCell.RowSpan > 1)
                {
                    mergeIndex.Add(i);
                    if (refCell.VerticalMerged)
                        refCell = _owner.FindVerticalMergeStartCell(refCell.Row, refCell.Column);
                    if (refCell.HorizonMerged)
                        refCell = _owner.FindHorizonMergeStartCell(refCell.Row, refCell.Column);
                }
                TableExtension.CopyTextEditorPropertyFromSourceCell(cell, refCell);

                newCells.Add(cell);
            }

            if (mergeIndex.Count > 0)
            {
                // Unlike the row case, only the affected RowHeights entries are raised here, one
                // per measured row. The cells' own Height is not set by this step.
                RefreshRowHeightByNewColumnTextPropertry(newCells, mergeIndex);
            }
            return newCells;
        }

        private void RefreshRowHeightByNewColumnTextPropertry(List<TableCell> cells, List<int> mergeIndex)
        {
            foreach (var index in mergeIndex)
            {
                TableCell cell = cells[index];
                double editorHeight = GetCellEditorHeight(cell);
                double rowHeight = _owner.RowHeights[cell.Row - 1];
                // A row is raised only when the text plus vertical padding exceeds its current
                // height, so rows never shrink here.
                if (editorHeight + _owner.CellVPadding > rowHeight)
                    _owner.RowHeights[cell.Row - 1] = editorHeight + _owner.CellVPadding;
            }
        }

        private double GetCellEditorHeight(TableCell cell)
        {
            // Text is measured at the cell width minus CellHPadding, clamped at 0; a 100-wide cell
            // with padding 24 is measured at 76. CellEditor must be a TextEditor, or the cast
            // throws.
            double exactWidth = cell.CellWidth - _owner.CellHPadding;
            exactWidth = Math.Max(exactWidth, 0);
            return ((TextEditor)cell.CellEditor).CalcDocumentHeightWithExactWidth(exactWidth);
        }


        private void UpdateTableWhenAddRow(double rowHeight, int row, List<TableCell> rowCells)
        {
            // The element grows first, then every row after the new one moves down by rowHeight
            // and is renumbered.
            _owner.ToFrameworkElement().Height += rowHeight;
            UpdateCellsWhenRowChanged(rowHeight, row, 1);
            // The new row's top comes from GetYValueFromRow, and each cell's left comes from its
            // column position.
            double topMargin = _owner.GetYValueFromRow(row);
            for (int i = 0; i < rowCells.Count; i++)
            {
                ((FrameworkElement)rowCells[i]).Margin = new Thickness(_owner.GetXValueFromColumn(i + 1), topMargin, 0, 0);
                if (!rowCells[i].HorizonMerged && !rowCells[i].VerticalMerged) //不是合并的，一定会展示
                {
                    _owner.AddCellToVisualTree(rowCells[i]);
                }
            }
            _owner.SetDefauleTableCellBorderOfRow(row);
            _owner.UpdateTableBorder();
            _owner.RefreshFocusRectangle();
        }

        private void UpdateCellsWhenColumnChanged(int column, int changedColumns)
        {
            // Adds changedColumns to Column for every cell at list index column or beyond, which
            // are the cells after the 1-based column. A value of -1 is used after a deletion.
            for (int r = 0; r < _owner.RowCount; r++)
            {
                for (int c = column; c < _owner.ColumnCount; c++)
                {
                    _owner.TableCells[r][c].Column += changedColumns;
                }
            }
        }

        private void UpdateCellsWhenRowChanged(double rowHeight, int row, int changedRows)
        {
            // Shifts every row from list index row onward (the rows after the 1-based row) by
            // rowHeight and renumbers it by changedRows. Negative values move rows up after a
            // deletion. Unless a cell has a custom background, it takes the skin brush for its new
            // row number, so row fills follow the new numbering.
            for (int r = row; r < _owner.RowCount; r++)
            {
                foreach (var cell in _owner.TableCells[r])
                {
                    ((FrameworkElement)cell).Margin = new Thickness(((FrameworkElement)cell).Margin.Left, ((FrameworkElement)cell).Margin.Top + rowHeight, 0, 0);
                    cell.Row += changedRows;
                    if (!cell.CustomBackgroundSetted)
                        cell.Background = _owner.Skin.GetFillBrushFromRow(cell.Row);
                }
            }
        }

        public void DeleteRow(List<int> deleteRows)
        {
            // Nothing happens for an empty list or a table with fewer than two rows.
            if (deleteRows.Count == 0 || _owner.RowCount < 2)
                return;

            // Rows are deleted in ascending order, and each deletion moves later rows up by one,
            // so changedCount is subtracted. For example, [5, 2] becomes [2, 5] and removes rows 2
            // then 4. A repeated number targets a different row on its second pass, so [2, 2]
            // removes rows 2 and 1.
            deleteRows = deleteRows.OrderBy(x => x).ToList();
            int changedCount = 0;
            foreach (var row in deleteRows)
            {
                int refRow = row - changedCount;
                DeleteRowFromRow(refRow);
                changedCount++;
            }

            _owner.UpdateTableBorder();
            _owner.ClearSelectedCells();
            _owner.RefreshDecoratorLayout();
        }

        private void DeleteRowFromRow(int row)
        {
            var rowHeight = _owner.RowHeights[row - 1];
            List<TableCell> refreshCells = new List<TableCell>();
            foreach (var cell in _owner.TableCells[row - 1])
            {
                // A covered cell shrinks the merge it belongs to. RowSpan drops by one on each
                // cell of that column from the merge start down to the row above, and the start
                // cell loses this row's height.
                if (cell.VerticalMerged)
                {
                    var theCell = _owner.FindVerticalMergeStartCell(cell.Row, cell.Column);
                    var curColumnCells = _owner.TableCells.Select(x => x[theCell.Column - 1]).ToList();
                    for (int i = theCell.Row - 1; i < cell.Row - 1; i++)
                    {
                        curColumnCells[i].RowSpan -= 1;
                    }
                    theCell.Height -= rowHeight;
                    refreshCells.Add(theCell);
                }
                else if (cell.RowSpan > 1)
                {
                    // A merge that starts in this row moves its start to the cell directly below
                    // (list index Row is the next row). That cell is uncovered, resized and
                    // repositioned. If it is not already shown and not horizontally covered, it
                    // takes the deleted cell's rich text and is added to the visual tree.
                    TableCell theCell = _owner.TableCells[cell.Row][cell.Column - 1];

                    theCell.VerticalMerged = false;
                    theCell.CellWidth = _owner.GetCellWidth(theCell);
                    theCell.Height = _owner.GetCellHeight(theCell);
                    theCell.Margin = _owner.GetMarginFromRowAndColumn(theCell.Row, theCell.Column);
                    if (!_owner.IsCellExistAtVisualTree(theCell) && !theCell.HorizonMerged)
                    {
                        theCell.SetTextWithoutChangedEvent(((TextEditor)cell.CellEditor).GetRichText());
                        _owner.AddCellToVisualTree(theCell);
                        refreshCells.Add(theCell);
                    }
                }
                // Any remark attached to a deleted cell is removed along with it.
                cell.RemarkController?.Remove();
            }

            // Rows below are shifted and renumbered while the deleted row is still in the lists
            // and its index still points at it.
            UpdateCellsWhenRowChanged(-rowHeight, row, -1);
            _owner.ToFrameworkElement().Height -= rowHeight;
            _owner.TableCells[row - 1].ForEach(x => _owner.RemoveCellFromVisualTree(x));
            var srcId = _owner.TableCells[row - 1].First().Id;
            _owner.SortManager.RemoveSrcOrder(srcId);
            _owner.TableCells.RemoveAt(row - 1);
            _owner.RowHeights.RemoveAt(row - 1);
            // Adjusted merge cells are refreshed last, once the lists no longer hold the deleted
            // row.
            refreshCells.ForEach(x => x.RefreshLayout());
        }

        public void DeleteColumn(List<int> deleteColumns)
        {
            // 不能删除最后一列
            if (deleteColumns.Count == 0 || _owner.ColumnCount < 2)
                return;

            //总宽度平分，等分后得到新宽度
            double totalWidth = _owner.ColumnWidths.Sum();

            // Uses the same ascending order and index compensation as DeleteRow.
            deleteColumns = deleteColumns.OrderBy(x => x).ToList();
            int changedCount = 0;
            foreach (var column in deleteColumns)
            {
                int refColumn = column - changedCount;
                DeleteColumnFromColumn(refColumn);
                changedCount++;
            }

            // For a slide element, the removed width is shared over the remaining columns. With 4
            // columns of 100 and one deleted, (300 - 400) / 3 gives -33.3, and RefreshTableLayout
            // passes +33.3 on. Other elements pass 0.
            var offsetX = _owner.IsSlideElement ? (_owner.ColumnWidths.Sum() - totalWidth) / _owner.ColumnCount : 0;
            RefreshTableLayout(offsetX);
            _owner.UpdateTableBorder();
            _owner.ClearSelectedCells();
            _owner.RefreshDecoratorLayout();
        }

        /// <summary>
        /// Unlike row deletion, sizing and placing cells waits until every column has been removed.
        /// Then every uncovered cell is laid out and added to the visual tree.
        /// </summary>
        private void RefreshTableLayout(double offsetX)
        {
            _owner.SetTableRowAndColumnDataFromOffset(-offsetX, 0);
            _owner.SetSizeFromRowAndColumn();
            _owner.TableCells.ForEach(x => x.ForEach(y =>
            {
                if (y.HorizonMerged || y.VerticalMerged)
                    return;
                _owner.UpdateCellLayout(y);
                _owner.AddCellToVisualTree(y);
            }));
        }

        private void DeleteColumnFromColumn(int column)
        {
            List<TableCell> curColumnCells = _owner.TableCells.Select(x => x[column - 1]).ToList();
            foreach (var cell in curColumnCells)
            {
                // A covered cell narrows its horizontal merge. ColumnSpan drops by one on each
                // cell of that row from the merge start up to the column before this one. Widths
                // are left to RefreshTableLayout.
                if (cell.HorizonMerged)
                {
                    var theCell = _owner.FindHorizonMergeStartCell(cell.Row, cell.Column);
                    var curRowCells = _owner.TableCells[theCell.Row - 1];
                    for (int i = theCell.Column - 1; i < cell.Column - 1; i++)
                    {
                        curRowCells[i].ColumnSpan -= 1;
                    }
                }
                else if (cell.ColumnSpan > 1)
                {
                    // A merge that starts in this column hands its start to the cell on its right,
                    // at list index Column, by clearing that cell's HorizonMerged flag.
                    _owner.TableCells[cell.Row - 1][cell.Column].HorizonMerged = false;
                }
                cell.RemarkController?.Remove();
            }

            // Cells to the right are renumbered before the column is removed from each row and
            // from ColumnWidths.
            UpdateCellsWhenColumnChanged(column, -1);
            curColumnCells.ForEach(x => _owner.RemoveCellFromVisualTree(x));
            _owner.TableCells.ForEach(x => x.RemoveAt(column - 1));
            _owner.ColumnWidths.RemoveAt(column - 1);
        }

        #endregion
    }
}
