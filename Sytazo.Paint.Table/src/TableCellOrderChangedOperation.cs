/*
 * Undo and redo for rearranging cells in the table. Two TableCoreData snapshots hold the cell grid
 * and sizes before and after the change. Each direction loads one snapshot into the table and
 * refreshes layout, background from the skin, and focus rectangle.
 */
using System.Linq;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 移动格子顺序命令
    /// </summary>
    internal class TableCellOrderChangedOperation : ElementOperation
    {
        /// <summary>
        /// 原始表格数据
        /// </summary>
        private readonly TableCoreData _oldData;

        /// <summary>
        /// 现表格数据
        /// </summary>
        private readonly TableCoreData _newData;

        /// <summary>
        /// 表格对象
        /// </summary>
        private readonly TableElement _table;

        /// <inheritdoc />
        public TableCellOrderChangedOperation(TableElement element, TableCoreData oldData, TableCoreData newData) : base(element)
        {
            // All three arguments are required; a null one throws ArgumentNullException here, at
            // construction, rather than during undo or redo.
            _table = element ?? throw new System.ArgumentNullException(nameof(element));
            _oldData = oldData ?? throw new System.ArgumentNullException(nameof(oldData));
            _newData = newData ?? throw new System.ArgumentNullException(nameof(newData));
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            RefreshTableByData(_oldData);
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            RefreshTableByData(_newData);
        }

        /// <summary>
        /// 根据数据刷新表格
        /// </summary>
        private void RefreshTableByData(TableCoreData data)
        {
            // Sizes are assigned as copies before the cells, so the layout refresh below works
            // from the snapshot's widths and heights.
            _table.ColumnWidths = data.ColumnWidths.ToList();
            _table.RowHeights = data.RowHeights.ToList();
            _table.TableCells = data.Cells;
            _table.RefreshTableLayout();
            // Backgrounds are recomputed from the skin after layout, since the cells may now sit
            // in different positions.
            _table.RefreshTableBackgroundBySkin();
            _table.RefreshFocusRectangle();
        }
    }
}
