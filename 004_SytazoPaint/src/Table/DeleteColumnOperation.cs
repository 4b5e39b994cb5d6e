/*
 * Undoes and redoes column deletion on top of CommonOperation. The constructor keeps the column
 * widths and, for each deleted column, the cell that column held in every row. Undo restores the
 * widths and reinserts those cells before the base class reapplies spans.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Table
{
    public class DeleteColumnOperation : CommonOperation
    {
        private readonly List<int> _deleteColumns;
        private readonly Dictionary<int, List<TableCell>> _deleteCells;
        private readonly List<double> _columnWidth;
        public DeleteColumnOperation(TableElement table, List<int> deleteColumns) : base(table)
        {
            // Sorting ascending lets reinsertion restore the original positions. For example,
            // deleting columns 2 and 4 from five leaves [1,3,5]; reinsertion turns that into
            // [1,2,3,5] and then [1,2,3,4,5].
            _deleteColumns = deleteColumns.OrderBy(x => x).ToList();
            _columnWidth = Table.ColumnWidths.ToList();
            _deleteCells = new Dictionary<int, List<TableCell>>();
            for (var i = 0; i < deleteColumns.Count; i++)
            {
                var cells =
                    table.TableCells.Select(x => x[_deleteColumns[i] - 1]).ToList();
                _deleteCells.Add(_deleteColumns[i], cells);
            }
        }

        
        protected override void SetTableCells()
        {
            Table.ColumnWidths = _columnWidth.ToList();
            Table.SetSizeFromRowAndColumn();
            foreach (var column in _deleteColumns)
            {
                for (int i = 0; i < _deleteCells[column].Count; i++)
                {
                    Table.TableCells[i].Insert(column - 1, _deleteCells[column][i]);
                }
            }
        }

        protected override void RedoCore()
        {
            Table.WiresOperation.DeleteColumn(_deleteColumns);
        }
    }
}
