using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Documents;
using Sytazo.Windows.TextEditor.Storage;
using Sytazo.Windows.TextEditor.Utils;

namespace Sytazo.Paint.Table
{
    internal class CellOperation : ICellEventOperator
    {
        private readonly TableElement _owner;

        public CellOperation(TableElement owner)
        {
            _owner = owner;
            _owner.AddHandler(Windows.TextEditor.Rendering.TextView.OnTextVerticalAlignmentChangedEvent, new ValueChangedRoutedEventHandler<TextVerticalAlignment>(
                OnTextEditorVerticalAlignChanged));
        }

        private void OnTextEditorVerticalAlignChanged(object sender, ValueChangedRoutedEventArgs<TextVerticalAlignment> e)
        {
            _owner.SelectedCells.ForEach(x => x.SetVerticalAlignment(e.NewValue));
        }

        public void AddListener()
        {
            _owner.AddHandler(TableCell.CellSelectedEvent, new RoutedEventHandler(Cell_Selected));
            _owner.AddHandler(TableCell.CellClickedEvent, new EventHandler<CellRoutedEventArgs>(CellService_CellClick));

            if (_owner.IsDisplaying)
            {
                return;
            }
            _owner.AddHandler(TableCell.ContentSizeChangingEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanging));
            _owner.AddHandler(TableCell.ContentSizeChangedEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanged));
            _owner.AddHandler(TableCell.ContentChangedEvent, new EventHandler<ContentChangedRoutedEventArgs>(CellService_ContentChanged));
            _owner.AddHandler(TableCell.CellSelectionChangedEvent, new EventHandler<SelectionChangedRoutedEventArgs>(CellService_CellSelectionChanged));
        }

        public void RemoveListener()
        {
            _owner.RemoveHandler(TableCell.CellSelectedEvent, new RoutedEventHandler(Cell_Selected));
            _owner.RemoveHandler(TableCell.ContentSizeChangingEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanging));
            _owner.RemoveHandler(TableCell.ContentSizeChangedEvent, new EventHandler<ContentSizeChangedRoutedEventArgs>(CellService_ContentSizeChanged));
            _owner.RemoveHandler(TableCell.ContentChangedEvent, new EventHandler<ContentChangedRoutedEventArgs>(CellService_ContentChanged));
            _owner.RemoveHandler(TableCell.CellSelectionChangedEvent, new EventHandler<SelectionChangedRoutedEventArgs>(CellService_CellSelectionChanged));
            _owner.RemoveHandler(TableCell.CellClickedEvent, new EventHandler<CellRoutedEventArgs>(CellService_CellClick));
        }

        private void CellService_ContentChanged(object sender, ContentChangedRoutedEventArgs e)
        {
            TableCell cell = (TableCell) e.OriginalSource;
            double height = _owner.RowHeights[e.Row - 1];
            for (int i = 1; i < cell.RowSpan; i++)
            {
                height += _owner.RowHeights[e.Row - 1 + i];
            }
            int row = e.Row + cell.RowSpan - 1;

            if (height < e.Height || (e.Height > cell.MinHeight && height > e.Height))
            {
                UpdateLayoutByRowHeightChanged(row, e.Height - height, true);
            }
            else if (e.Height <= cell.MinHeight && height > cell.MinHeight)
            {
                UpdateLayoutByRowHeightChanged(row, cell.MinHeight - height, true);
            }
        }

        private void CellService_ContentSizeChanged(object sender, ContentSizeChangedRoutedEventArgs e)
        {
            TableCell cell = (TableCell)e.OriginalSource;
            _owner.Adorner.ClearValue();
            if (e.RowData == null && e.ColumnData == null)
            {
                return;
            }
            _owner.GetUndoRedo()?.Insert(new ContentSizeChangedOperation(_owner, cell, e));
            if (e.RowData != null)
            {
                UpdateLayoutByRowHeightChanged(e.RowData.Item1, e.RowData.Item2, false);
            }
            else if (e.ColumnData != null)
            {
                UpdateLayoutByColumnWidthChanged(e.ColumnData.Item1, e.ColumnData.Item2);
            }
        }

        private void UpdateLayoutByRowHeightChanged(int row, double offset, bool textChanged)
        {
            double minHeight = _owner.GetRowMinHeight(row);
            bool notSure = false;
            if (row == 0)
            {
                row = 1;
                offset = -offset;
                notSure = true;
            }
            double newHeight = Math.Max(minHeight, _owner.RowHeights[row - 1] + offset);
            offset = newHeight - _owner.RowHeights[row - 1];
            _owner.Height += offset;
            _owner.RowHeights[row - 1] = newHeight;

            for (int i = row - 1; i < _owner.Rows; i++)
            {
                foreach (TableCell cell in _owner.TableCells[i])
                {
                    if (i == row - 1)
                    {
                        if (cell.VerticalMerged)
                        {
                            _owner.FindVerticalMergeStartCell(cell.Row, cell.Column).Height += offset;
                        }
                        cell.Height += offset;
                        if (!textChanged)
                        {
                            cell.MinHeight = cell.Height;
                        }
                    }
                    else
                    {
                        cell.Margin = new Thickness(cell.Margin.Left, cell.Margin.Top + offset, 0, 0);
                    }
                }
            }
            _owner.Splits.RefreshSplit();
            _owner.ShowFocusRectangle(true);
            if (notSure)
            {
                _owner.Location = new Point(_owner.Location.X, _owner.Location.Y - offset);
            }
        }

        private void UpdateLayoutByColumnWidthChanged(int column, double offset)
        {
            double minWidth = _owner.GetColumnMinWidth(column) + 24;
            bool notSure = false;
            if (column == 0)
            {
                column = 1;
                offset = -offset;
                notSure = true;
            }

            double newWidth = Math.Max(minWidth, _owner.ColumnWidths[column - 1] + offset);
            offset = newWidth - _owner.ColumnWidths[column - 1];
            _owner.Width += offset;
            _owner.ColumnWidths[column - 1] += offset;

            for (int i = column - 1; i < _owner.Columns; i++)
            {
                for (int j = 0; j < _owner.Rows; j++)
                {
                    TableCell cell = _owner.TableCells[j][i];
                    if (i == column - 1)
                    {
                        if (cell.HorizonMerged)
                        {
                            TableCell cell2 = _owner.FindHorizonMergeStartCell(cell.Row, cell.Column);
                            if (!cell2.VerticalMerged)
                            {
                                cell2.CellWidth += offset;
                            }
                        }
                        else if (!cell.VerticalMerged)
                        {
                            cell.CellWidth += offset;
                        }
                    }
                    else
                    {
                        cell.Margin = new Thickness(cell.Margin.Left + offset, cell.Margin.Top, 0, 0);
                    }
                }
            }
            _owner.Splits.RefreshSplit();
            _owner.ShowFocusRectangle(true);
            if (notSure)
            {
                _owner.Location = new Point(_owner.Location.X - offset, _owner.Location.Y);
            }
        }

        private void CellService_ContentSizeChanging(object sender, ContentSizeChangedRoutedEventArgs e)
        {
            if (e.RowData != null)
            {
                double offset = e.RowData.Item2;
                int row = e.RowData.Item1;
                offset = GetCorrectRowOffset(row, offset);
                _owner.Adorner.DrawRowSplitLine(row, offset, _owner.Width, _owner.RowHeights, _owner.Skin);
            }
            else if (e.ColumnData != null)
            {
                double offset = e.ColumnData.Item2;
                int column = e.ColumnData.Item1;
                offset = GetCorrectColumnOffset(column, offset);
                _owner.Adorner.DrawColumnSplitLine(column, offset, _owner.Height, _owner.ColumnWidths, _owner.Skin);
            }
        }

        private double GetCorrectRowOffset(int row, double offset)
        {
            int delta = 20;
            if (row == 0)
            {
                if (offset > _owner.RowHeights[row] - delta)
                {
                    return _owner.RowHeights[row] - delta;
                }
                return offset;
            }
            double topLimit = row == _owner.RowHeights.Count ? double.MaxValue : _owner.RowHeights[row - 1] + _owner.RowHeights[row] - delta;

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
            if (newColumn < 1)
            {
                newColumn = _owner.Columns;
                newRow -= selectedCell.ColumnSpan;
            }
            else if (newColumn > _owner.Columns)
            {
                newColumn = 1;
                newRow += selectedCell.RowSpan;
            }
            if (newRow > _owner.Rows || newRow < 1)
            {
                return;
            }
            TableCell cell = _owner.TableCells[newRow - 1][newColumn - 1];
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
            if (cell.IsErasable)
            {
                cell.IsErasable = false;
                return;
            }
            var link = cell.CellEditor.TextArea.HyperlinkManager.GetHyperlink(e.ClickPoint);
            if (link != null)
            {
                cell.RaiseEvent(new HyperLinkRoutedEventArgs(TableCell.JumpToHyperLinkEvent)
                {
                    Hyperlink = link
                });
                return;
            }
            if (cell.Row != 1 || !_owner.ContainHeader)
            {
                return;
            }
            _owner.SortManager.SortAuto(cell.Column);
        }
    }
}
