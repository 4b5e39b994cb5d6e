/*
 * Undoes and redoes a table resize caused by a change in a cell's content size. The constructor
 * records the table's location, row heights and column widths before the change. Undo writes them
 * back, re-lays out every cell, refreshes the split lines and shows the focus rectangle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    internal class ContentSizeChangedOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly ContentSizeChangedRoutedEventArgs _args;
        private readonly Point _location;
        private readonly List<double> _rowHeights;
        private readonly List<double> _columnWidths;
        private readonly TableCell _cell;

        public ContentSizeChangedOperation(TableElement table, TableCell cell, ContentSizeChangedRoutedEventArgs e)
        {
            _table = table;
            _location = _table.Location;
            _rowHeights = _table.RowHeights.ToList();
            _columnWidths = _table.ColumnWidths.ToList();
            _cell = cell;
            _args = e;
        }

        public void Undo()
        {
            _table.RowHeights = _rowHeights.ToList();
            _table.ColumnWidths = _columnWidths.ToList();
            _table.Location = _location;
            _table.SetSizeFromRowAndColumn();
            _table.TableCells.ForEach(x =>
            {
                x.ForEach(y =>
                {
                    _table.UpdateCellLayout(y);
                });
            });
            _table.Splits.RefreshSplit();
            _table.ShowFocusRectangle(true);
        }

        public void Redo()
        {
            // Redo raises the stored event arguments on the same cell again, so whatever handles
            // that routed event repeats the resize.
            _cell.RaiseEvent(_args);
        }
    }
}
