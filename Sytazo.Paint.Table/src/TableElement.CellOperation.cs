/*
 * Handles the routed events that bubble up from a table's cells: selection, clicks, keyboard
 * deletion, text growth and dragged border resizing. The handlers change the owner's RowHeights
 * and ColumnWidths lists. They then ask the owner to rearrange the cells, redraw the border and
 * the focus rectangle, and record undo steps whenever GetUndoRedo returns a stack. Resizing
 * happens in two phases. ContentSizeChanging only draws a clamped split-line preview on the
 * adorner, and ContentSizeChanged clears that preview and commits the offset. Nothing is handled
 * until AddListener is called, and a displaying table gets only selection and click handling.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Table
{
    internal class CellOperation : ICellEventOperator
    {
        private readonly ITableElement _owner;
        private readonly UIElement _element;

        public CellOperation(ITableElement owner)
        {
            _owner = owner;
            _element = owner.ToElement();
        }

        public void AddListener()
        {
            // Selection and click handlers are attached in every mode, while the editing handlers
            // below are skipped when the owner is only displaying.
            _element.AddHandler(TableCell.CellSelectedEvent, new RoutedEventHandler(Cell_Selected));
            _element.AddHandler(TableCell.CellClickedEvent, new EventHandler<CellRoutedEventArgs>(CellService_CellClick));

            if (_owner.IsDisplaying)
            {
                return;
            }
            _element.AddHandler(TableCell.ContentSizeChangingEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanging));
            _element.AddHandler(TableCell.ContentSizeChangedEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanged));
            _element.AddHandler(TableCell.ContentChangedEvent, new EventHandler<ContentChangedRoutedEventArgs>(CellService_ContentChanged));
            _element.AddHandler(TableCell.CellSelectionChangedEvent, new EventHandler<SelectionChangedRoutedEventArgs>(CellService_CellSelectionChanged));
            _element.AddHandler(TableCell.DeleteCellContentEvent, new RoutedEventHandler(Cell_DeleteContent));
        }

        public void RemoveListener()
        {
            // Each call passes a new delegate, and delegate equality compares target and method,
            // so these match the handlers that AddListener attached.
            _element.RemoveHandler(TableCell.CellSelectedEvent, new RoutedEventHandler(Cell_Selected));
            _element.RemoveHandler(TableCell.ContentSizeChangingEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanging));
            _element.RemoveHandler(TableCell.ContentSizeChangedEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanged));
            _element.RemoveHandler(TableCell.ContentChangedEvent, new EventHandler<ContentChangedRoutedEventArgs>(CellService_ContentChanged));
            _element.RemoveHandler(TableCell.CellSelectionChangedEvent, new EventHandler<SelectionChangedRoutedEventArgs>(CellService_CellSelectionChanged));
            _element.RemoveHandler(TableCell.CellClickedEvent, new EventHandler<CellRoutedEventArgs>(CellService_CellClick));
            _element.RemoveHandler(TableCell.DeleteCellContentEvent, new RoutedEventHandler(Cell_DeleteContent));
        }

        private void Cell_DeleteContent(object sender, RoutedEventArgs e)
        {
            // Delete or Backspace on cells that are not being edited clears the text of every selected cell, as one undo step.
            var operation = new DeleteCellContentOperation(_owner.ToElement(), _owner.SelectedCells.ToDictionary(x => x, x => x.CellEditor.GetRichText()));
            // The text of every selected cell is captured before Redo runs, so the operation holds
            // the old text for undo; the step is recorded only when GetUndoRedo returns a stack.
            operation.Redo();
            _owner.GetUndoRedo()?.Insert(operation);
        }

        private void CellService_ContentChanged(object sender, ContentChangedRoutedEventArgs e)
        {
            TableCell cell = (TableCell) e.OriginalSource;
            // height is the combined height of every row the cell spans: RowHeights [30, 40] with
            // the cell at row 1 spanning 2 rows gives 70.
            double height = _owner.RowHeights[e.Row - 1];
            for (int i = 1; i < cell.RowSpan; i++)
            {
                height += _owner.RowHeights[e.Row - 1 + i];
            }
            // The change goes to the last spanned row, so the rows above keep their height.
            int row = e.Row + cell.RowSpan - 1;

            // Rows grow when the content is taller, or shrink to the content while it stays above
            // MinHeight: with 70 available and e.Height 90, row 2 gets +20.
            if (height < e.Height || (e.Height > cell.MinHeight && height > e.Height))
            {
                UpdateLayoutByRowHeightChanged(row, e.Height - height, true);
            }
            else if (e.Height <= cell.MinHeight && height > cell.MinHeight)
            {
                // Content at or below MinHeight shrinks the rows only down to MinHeight.
                UpdateLayoutByRowHeightChanged(row, cell.MinHeight - height, true);
            }
        }

        private void CellService_ContentSizeChanged(object sender, ContentSizeChangedRoutedEventArgs e)
        {
            TableCell cell = (TableCell)e.OriginalSource;
            // The preview line drawn during ContentSizeChanging is cleared even when there is
            // nothing to commit.
            _owner.Adorner.ClearValue();
            if (e.RowData == null && e.ColumnData == null)
            {
                return;
            }
            // The undo step is recorded before the layout changes, and row data wins when both row
            // and column data are set.
            _owner.GetUndoRedo()?.Insert(new ContentSizeChangedOperation(_owner, cell, e));
            if (e.RowData != null)
            {
                UpdateLayoutByRowHeightChanged(e.RowData.Value.Row, e.RowData.Value.Offset, false);
            }
            else if (e.ColumnData != null)
            {
                UpdateLayoutByColumnWidthChanged(e.ColumnData.Value.Column, e.ColumnData.Value.Offset);
            }
        }

        /// <summary>
        /// Commits an offset to one row, where row 0 stands for the table's top edge. The new
        /// height never drops below GetRowMinHeight, and offset is then recomputed as the change
        /// actually applied.
        /// </summary>
        private void UpdateLayoutByRowHeightChanged(int row, double offset, bool textChanged)
        {
            double minHeight = _owner.GetRowMinHeight(row);
            bool notSure = false;
            if (row == 0)
            {
                row = 1;
                // A top edge dragged up by 10 arrives as -10. Flipped to +10, it enlarges row 1,
                // and the element is later moved up by the same 10 so the lower rows keep their
                // screen position.
                offset = -offset;
                notSure = true;
            }
            double newHeight = Math.Max(minHeight, _owner.RowHeights[row - 1] + offset);
            // Height 40, offset -30 and minimum 25 give a new height of 25 and an applied offset
            // of -15.
            offset = newHeight - _owner.RowHeights[row - 1];
            _owner.RowHeights[row - 1] = newHeight;
            _owner.ArrangeTableCells();
            if (!textChanged)
            {
                // A dragged row keeps its new height as the least its cells shrink to.
                _owner.TableCells[row - 1].ForEach(cell => cell.MinHeight = cell.Height);
            }

            _owner.UpdateTableBorder();
            _owner.ShowFocusRectangle(true);
            if (notSure)
            {
                var element = _owner.ToElement();
                element.Location = new Point(element.Location.X, element.Location.Y - offset);
            }
        }

        /// <summary>
        /// Works like the row version, with column 0 standing for the left edge and CellHPadding
        /// added to the minimum; a dragged column does not set cell minimums.
        /// </summary>
        private void UpdateLayoutByColumnWidthChanged(int column, double offset)
        {
            double minWidth = _owner.GetColumnMinWidth(column) + _owner.CellHPadding;
            bool notSure = false;
            if (column == 0)
            {
                column = 1;
                offset = -offset;
                notSure = true;
            }

            double newWidth = Math.Max(minWidth, _owner.ColumnWidths[column - 1] + offset);
            offset = newWidth - _owner.ColumnWidths[column - 1];
            _owner.ColumnWidths[column - 1] = newWidth;
            _owner.ArrangeTableCells();
            _owner.UpdateTableBorder();
            _owner.ShowFocusRectangle(true);
            if (notSure)
            {
                var element = _owner.ToElement();
                element.Location = new Point(element.Location.X - offset, element.Location.Y);
            }
        }

        /// <summary>
        /// Preview only: the adorner draws the split line at the clamped offset, and no size
        /// changes until ContentSizeChanged.
        /// </summary>
        private void CellService_ContentSizeChanging(object sender, ContentSizeChangedRoutedEventArgs e)
        {
            if (e.RowData != null)
            {
                double offset = e.RowData.Value.Offset;
                int row = e.RowData.Value.Row;
                offset = GetCorrectRowOffset(row, offset);
                _owner.Adorner.DrawRowSplitLine(row, offset, _owner.TableSize.Width, _owner.RowHeights);
            }
            else if (e.ColumnData != null)
            {
                double offset = e.ColumnData.Value.Offset;
                int column = e.ColumnData.Value.Column;
                offset = GetCorrectColumnOffset(column, offset);
                _owner.Adorner.DrawColumnSplitLine(column, offset, _owner.TableSize.Height, _owner.ColumnWidths);
            }
        }

        /// <summary>
        /// Clamps a preview offset so the dragged row keeps at least 20 of height.
        /// </summary>
        private double GetCorrectRowOffset(int row, double offset)
        {
            int delta = 20;
            if (row == 0)
            {
                // For the top edge a positive offset shrinks the first row, so it is capped to
                // leave that row 20 tall.
                if (offset > _owner.RowHeights[row] - delta)
                {
                    return _owner.RowHeights[row] - delta;
                }
                return offset;
            }
            // An inner boundary may grow its row only until the next row would be left with 20;
            // the last row has no upper bound.
            double topLimit = row == _owner.RowHeights.Count ? double.MaxValue : _owner.RowHeights[row - 1] + _owner.RowHeights[row] - delta;

            // With RowHeights [30, 40] and row 1, offset 60 gives 90, over the bound of 50, so it
            // becomes 20; offset -25 gives 5, under 20, so it becomes -10.
            if (_owner.RowHeights[row - 1] + offset < delta)
            {
                offset = delta - _owner.RowHeights[row - 1];
            }
            else if (_owner.RowHeights[row - 1] + offset > topLimit)
            {
                offset = topLimit - _owner.RowHeights[row - 1];
            }

            return offset;
        }

        /// <summary>
        /// The same clamp as for rows, with 15 as the least width.
        /// </summary>
        private double GetCorrectColumnOffset(int column, double offset)
        {
            int delta = 15;
            if (column == 0)
            {
                if (offset > _owner.ColumnWidths[column] - delta)
                {
                    return _owner.ColumnWidths[column] - delta;
                }
                return offset;
            }
            double rightLimit = column == _owner.ColumnWidths.Count ? double.MaxValue : _owner.ColumnWidths[column - 1] + _owner.ColumnWidths[column] - delta;

            if (_owner.ColumnWidths[column - 1] + offset < delta)
            {
                offset = delta - _owner.ColumnWidths[column - 1];
            }
            else if (_owner.ColumnWidths[column - 1] + offset > rightLimit)
            {
                offset = rightLimit - _owner.ColumnWidths[column - 1];
            }

            return offset;
        }

        private void Cell_Selected(object sender, RoutedEventArgs e)
        {
            TableCell cell = (TableCell)e.OriginalSource;
            _owner.SortCtrl.Visibility = Visibility.Collapsed;
            // Modifiers must be exactly Control or exactly Shift; any other state, or an empty
            // selection, selects only this cell.
            if (Keyboard.Modifiers == ModifierKeys.Control && _owner.SelectedCells.Count > 0)
            {
                _owner.SelectCellsWithCtrol(cell);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift && _owner.SelectedCells.Count > 0)
            {
                _owner.SelectCellsByArea(cell.Row, cell.Column);
            }
            else
            {
                _owner.SelectCell(cell);
            }
        }

        private void CellService_CellSelectionChanged(object sender, SelectionChangedRoutedEventArgs e)
        {
            SelectCellFromPostion(e.Position);
        }

        /// <summary>
        /// Moves the selection one step from the first selected cell, which must exist, since First
        /// throws on an empty selection.
        /// </summary>
        private void SelectCellFromPostion(CellPosition position)
        {

            TableCell selectedCell = _owner.SelectedCells.First();
            int row = selectedCell.Row;
            int column = selectedCell.Column;
            int newRow = -1;
            int newColumn = -1;
            switch (position)
            {
                case CellPosition.Top:
                    newRow = row - 1;
                    newColumn = column;
                    break;
                case CellPosition.Bottom:
                    // Bottom and Right step past the cell's span, so a merged cell is left instead
                    // of re-entered.
                    newRow = row + selectedCell.RowSpan;
                    newColumn = column;
                    break;
                case CellPosition.Left:
                    newRow = row;
                    newColumn = column - 1;
                    break;
                case CellPosition.Right:
                    newRow = row;
                    newColumn = column + selectedCell.ColumnSpan;
                    break;
            }
            // Horizontal moves wrap: with 3 columns, Right from row 2, column 3 goes to row 3,
            // column 1, and Left from row 2, column 1 goes to row 1, column 3.
            if (newColumn < 1)
            {
                newColumn = _owner.ColumnCount;
                newRow -= 1;
            }
            else if (newColumn > _owner.ColumnCount)
            {
                newColumn = 1;
                newRow += selectedCell.RowSpan;
            }
            // A move that leaves the table vertically, including a wrap past the first or last
            // row, keeps the current selection.
            if (newRow > _owner.RowCount || newRow < 1)
            {
                return;
            }
            TableCell cell = _owner.TableCells[newRow - 1][newColumn - 1];
            // Landing inside a merge jumps to its start cell, first along the row and then along
            // the column.
            if (cell.HorizonMerged)
            {
                cell = _owner.FindHorizonMergeStartCell(cell.Row, cell.Column);
            }
            if (cell.VerticalMerged)
            {
                cell = _owner.FindVerticalMergeStartCell(cell.Row, cell.Column);
            }
            _owner.SelectCell(cell);
            cell.EditText();
        }

        private void CellService_CellClick(object sender, CellRoutedEventArgs e)
        {
            TableCell cell = (TableCell) e.OriginalSource;
            // An erasable cell uses up this one click by clearing the flag, and nothing is sorted.
            if (cell.IsErasable)
            {
                cell.IsErasable = false;
                return;
            }
            // Only clicks on row 1 of a table with a header sort, and they sort by the clicked
            // column.
            if (cell.Row != 1 || !_owner.ContainHeader)
            {
                return;
            }
            _owner.SortManager.SortAuto(cell.Column);
        }
    }
}
