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
            if (_owner.SelectedCells.Count > 0)
            {
                _customMenu.RefreshMenuItem();
            }

            _owner.ToFrameworkElement().ContextMenu = _owner.SelectedCells.Count < 1 ? null : _customMenu;
        }
    }
}
