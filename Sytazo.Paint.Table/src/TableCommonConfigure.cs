namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Holds one set of editing helpers for a single table; each helper is created once in the
    /// constructor and then only read, so every property returns the same instance for this
    /// object's lifetime.
    /// </summary>
    public class TableCommonConfigure : ITableConfigure
    {
        /// <summary>
        /// These fields are readonly and set only in the constructor, so the helpers cannot be
        /// swapped after construction.
        /// </summary>
        private readonly IWiresOperator _wiresOperator;
        private readonly IMergeCellOperator _mergeCellOperator;
        private readonly ICellEventOperator _cellEventOperator;
        private readonly ITableClipboard _clipboard;
        private readonly IAdaptation _adaptation;
        private readonly ITableClipboardParsingFilterProvider _tableClipboardParsingFilterProvider;

        /// <summary>
        /// 正在编辑的 <see cref="ITableElement"/> 的线条操作程序
        /// </summary>
        public IWiresOperator WiresOperation => _wiresOperator;

        /// <summary>
        /// 正在编辑的 <see cref="ITableElement"/> 的单元格合并操作程序
        /// </summary>
        public IMergeCellOperator MergeOperation => _mergeCellOperator;

        /// <summary>
        /// 正在编辑的 <see cref="ITableElement"/> 的单元格事件操作程序
        /// </summary>
        public ICellEventOperator CellOperator => _cellEventOperator;

        /// <summary>
        /// 正在编辑的 <see cref="ITableElement"/> 的粘贴板
        /// </summary>
        public ITableClipboard TableClipboard => _clipboard;

        /// <summary>
        /// 正在编辑的 <see cref="ITableElement"/> 的表格自适应程序
        /// </summary>
        public IAdaptation TableAdaptation => _adaptation;

        /// <summary>
        /// This is an explicit interface implementation, so the provider is reachable only through
        /// an ITableConfigure reference, not through a TableCommonConfigure variable.
        /// </summary>
        ITableClipboardParsingFilterProvider ITableConfigure.TableClipboardParsingFilterProvider =>
            _tableClipboardParsingFilterProvider;

        internal TableCommonConfigure(ITableElement table,ITableClipboardParsingFilterProvider tableClipboardParsingFilterProvider)
        {
            // The provider is stored exactly as passed, with no null check.
            _tableClipboardParsingFilterProvider = tableClipboardParsingFilterProvider;
            // All five helpers are given the same table reference, so they operate on one shared
            // table.
            _wiresOperator = new WiresOperation(table);
            _mergeCellOperator = new MergeCellOperation(table);
            _cellEventOperator = new CellOperation(table);
            _clipboard = new TableClipboardOperation(table);
            _adaptation = new TableAdaptation(table);
        }
    }
}
