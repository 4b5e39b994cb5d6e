/*
 * Undoes and redoes a table skin change by assigning the caller-supplied old or new skin object to
 * the table's Skin property.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Table
{
    public class SkinChangedOperation : IOperation
    {
        private readonly TableElement _table;
        private readonly TableSkin _oldSkin;
        private readonly TableSkin _newSkin;

        public SkinChangedOperation(TableElement table, TableSkin oldSkin, TableSkin newSkin)
        {
            _table = table;
            _oldSkin = oldSkin;
            _newSkin = newSkin;
        }
        public void Undo()
        {
            _table.Skin = _oldSkin;
        }

        public void Redo()
        {
            _table.Skin = _newSkin;
        }
    }
}
