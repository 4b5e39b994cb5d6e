/*
 * Undoes and redoes inserting one row. Redo inserts at the stored row number through the table's
 * wire operations, and Undo deletes the row with that same number, so each call reverses the
 * other.
 */
using Sytazo.Documents;
using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    public class InsertRowOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly int _insertRow;

        public InsertRowOperation(TableElement table, int insertRow)
        {
            _table = table;
            _insertRow = insertRow;
        }

        public void Undo()
        {
            _table.WiresOperation.DeleteRow(new List<int> { _insertRow });
        }

        public void Redo()
        {
            _table.WiresOperation.InsertRow(_insertRow);
        }
    }
}
