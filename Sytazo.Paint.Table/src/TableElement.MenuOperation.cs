/*
 * Builds the table's context menu once; each SetContextMenu call refreshes its items and attaches
 * it only while at least one cell is selected.
 */
using System.Windows.Controls;

namespace Sytazo.Paint.Table
{
    internal class MenuOperation : IMenuOperator
    {
        private ITableElement _owner;
        private TableContextMenu _customMenu;

        public MenuOperation(ITableElement owner)
        {
            _owner = owner;
            _customMenu = new TableContextMenu(owner);
        }

        public void SetContextMenu()
        {
            // The items follow the selection each time the menu is set.
            _customMenu.RefreshMenuItem();
            _owner.ToFrameworkElement().ContextMenu = _owner.SelectedCells.Count < 1 ? null : _customMenu;
        }
    }
}
