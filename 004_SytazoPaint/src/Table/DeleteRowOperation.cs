/*
 * Undoes and redoes row deletion on top of CommonOperation. The constructor keeps the row heights,
 * the cells of each deleted row and, when one exists, the sort manager's source order. Undo puts
 * all three back before the base class reapplies spans, and Redo deletes the same rows again.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Helper;

namespace Sytazo.Paint.Table
{
    public class DeleteRowOperation : CommonOperation
    {
        private readonly List<int> _deleteRows;
        private readonly Dictionary<int, List<TableCell>> _deleteCells = new Dictionary<int, List<TableCell>>();
        private readonly List<double> _rowHeights;
        private readonly List<string> _srcList;


        public DeleteRowOperation(TableElement table, List<int> deleteRows) : base(table)
        {
            // Ascending order lets each saved row go back at its own one-based number, because the
            // earlier rows are already in place. A repeated row number makes the constructor's
            // dictionary Add throw.
            _deleteRows = deleteRows.OrderBy(x => x).ToList();
            _rowHeights = table.RowHeights.ToList();
            if (table.SortManager.SrcOrder != null)
            {
                _srcList = table.SortManager.SrcOrder.ToList();
            }
            foreach (var row in deleteRows)
            {
                _deleteCells.Add(row, table.TableCells[row - 1].ToList());
            }
        }

        protected override void SetTableCells()
        {
            Table.RowHeights = _rowHeights.ToList();
            Table.SetSizeFromRowAndColumn();
            foreach (var row in _deleteRows)
            {
                Table.TableCells.Insert(row - 1, _deleteCells[row]);
            }
            if (_srcList != null)
            {
                Table.SortManager.SrcOrder = _srcList.ToList();
            }
        }

        protected override void RedoCore()
        {
            Table.WiresOperation.DeleteRow(_deleteRows);
        }
    }
}
