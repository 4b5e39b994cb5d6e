/*
 * Undoes and redoes inserting one column at a stored column number. Redo inserts there through the
 * table's wire operations, and Undo deletes the column with that same number.
 */
using Sytazo.Documents;
using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    public class InsertColumnOperation : IOperation
    {
        private TableElement _table;
        private int _column;
        public InsertColumnOperation(TableElement table, int column)
        {
            _table = table;
            _column = column;
        }

        public void Undo()
        {
            _table.WiresOperation.DeleteColumn(new List<int>() { _column });
        }

        public void Redo()
        {
            _table.WiresOperation.InsertColumn(_column);
        }
    }
}
