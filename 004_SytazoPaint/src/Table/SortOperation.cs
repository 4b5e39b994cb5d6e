/*
 * Undoes and redoes sorting a table by one column. Both directions re-sort that column through the
 * sort manager with a stored behaviour, the old one for Undo and the new one for Redo. Each then
 * sets the sort control's UI to match.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    internal class SortOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly SortBehaviour _oldBehaviour;
        private readonly SortBehaviour _newBehaviour;
        private readonly int _column;
        public SortOperation(TableElement table, int column, SortBehaviour oldValue, SortBehaviour newValue)
        {
            _table = table;
            _column = column;
            _oldBehaviour = oldValue;
            _newBehaviour = newValue;
        }
        public void Undo()
        {
            _table.SortManager.Sort(_oldBehaviour, _column);
            _table.SortCtrl.SetSortUiFromType(_oldBehaviour);
        }

        public void Redo()
        {
            _table.SortManager.Sort(_newBehaviour, _column);
            _table.SortCtrl.SetSortUiFromType(_newBehaviour);

        }
    }
}
