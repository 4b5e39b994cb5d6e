/*
 * Records a table's row heights and column widths when created, so that an automatic size
 * adjustment can be undone. Undo writes copies of the saved sizes back, resizes the table, re-lays
 * out each cell and refreshes the split lines. Redo runs the table's own size adjustment again.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    public class AdjustOperation : IOperation
    {
        private TableElement _table;
        private List<double> _rowHeights;
        private List<double> _columnWidth;
        public AdjustOperation(TableElement table)
        {
            _table = table;
            _rowHeights = table.RowHeights.ToList();
            _columnWidth = _table.ColumnWidths.ToList();
        }

        public void Undo()
        {
            _table.RowHeights = _rowHeights.ToList();
            _table.ColumnWidths = _columnWidth.ToList();
            _table.SetSizeFromRowAndColumn();
            _table.TableCells.ForEach(x => x.ForEach(y => { _table.UpdateCellLayout(y); }));
            _table.Splits.RefreshSplit();
        }

        public void Redo()
        {
            _table.AdjustTableSize();
        }
    }
}
