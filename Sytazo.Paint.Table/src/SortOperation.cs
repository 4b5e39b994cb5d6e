/*
 * Undo and redo for sorting the table by one column. Undo reorders the cells by the saved order
 * list, then updates the column's order state and the sort control to the old behaviour. Redo
 * sorts again with the new behaviour and sets the control to match. The behaviour pair holds the
 * states before and after the sort.
 */
using System.Collections.Generic;

using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 排序命令
    /// </summary>
    internal class SortOperation : ElementOperation
    {
        /// <summary>
        /// 表格对象
        /// </summary>
        private readonly TableElement _element;

        /// <summary>
        /// 原始顺序
        /// </summary>
        private readonly List<string> _oldOrders;

        /// <summary>
        /// 改变前后状态
        /// </summary>
        private readonly (SortBehaviour oldBehaviour, SortBehaviour newBehaviour) _behaviour;

        /// <summary>
        /// 排序列号
        /// </summary>
        private readonly int _column;

        /// <inheritdoc />
        public SortOperation(TableElement table, int column, List<string> oldOrders, (SortBehaviour oldBehaviour, SortBehaviour newBehaviour) behaviour) : base(table)
        {
            _element = table;
            _column = column;
            _behaviour = behaviour;
            _oldOrders = oldOrders;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // Reordering comes first so UpdateTableOrder receives TableCells already in the
            // restored order.
            _element.SortManager.OrderCellsByOrderList(_oldOrders);
            _element.SortManager.UpdateTableOrder(_element.TableCells, _column, _behaviour.oldBehaviour);
            _element.SortCtrl.SetSortUiFromType(_behaviour.oldBehaviour);
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // Redo re-runs the sort instead of replaying a saved order; only the behaviour and
            // column are reused.
            _element.SortManager.Sort(_behaviour.newBehaviour, _column);
            _element.SortCtrl.SetSortUiFromType(_behaviour.newBehaviour);
        }
    }
}
