using System.Windows.Controls;

namespace Sytazo.Paint.Table
{
    internal class MenuOperation : IMenuOperator
    {
        private TableElement _owner;
        private ContextMenu _customMenu;

        public MenuOperation(TableElement owner)
        {
            _owner = owner;
            _customMenu = new TableContextMenu(owner);
        }

        public void SetContextMenu()
        {
            _owner.ContextMenu = _owner.SelectedCells.Count < 1 ? null : _customMenu;
        }
    }
}
