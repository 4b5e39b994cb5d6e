/*
 * Undo and redo for setting one background brush on several cells. The constructor records each
 * cell's old brush, whether it had a custom background, and the table's skin type. Redo applies
 * the new brush to every cell and clears the skin type. Undo writes each recorded brush and flag
 * back by index, repaints the cell and restores the skin type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

using Sytazo.Linq;
using Sytazo.Paint.Framework.Operations;

using static Sytazo.Paint.Table.TableDataExtension;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 设置背景色命令
    /// </summary>
    public class SetBackgroundOperation : ElementOperation
    {
        private TableElement _table;

        private readonly List<TableCell> _cells;

        private readonly List<bool> _originCustom;

        private readonly List<Brush> _originBrushes;

        private readonly Brush _newBrush;

        /// <summary>
        /// 原始皮肤类型
        /// </summary>
        private readonly TableSkinType? _oldSkinType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SetBackgroundOperation(TableElement table, List<TableCell> cells, Brush newBrush, TableSkinType? oldSkinType) : base(table)
        {
            _table = table;
            _cells = cells;
            // Parallel to _cells: index i of each list belongs to _cells[i], which OnUndo relies
            // on.
            _originCustom = _cells.Select(x => x.CustomBackgroundSetted).ToList();
            _originBrushes = _cells.Select(x => x.Background).ToList();
            _newBrush = newBrush;
            _oldSkinType = oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            for (var i = 0; i < _cells.Count; i++)
            {
                var cell = _cells[i];
                cell.Background = _originBrushes[i];
                cell.CustomBackgroundSetted = _originCustom[i];
                cell.InvalidateVisual();
            }

            _table.Skin.TableSkinType = _oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            _cells.ForEach(x => x.SetDiffBackground(_newBrush));
            // Redo always sets the skin type to null; undo restores the stored value, which may
            // itself be null.
            _table.Skin.TableSkinType = null;
        }
    }
}
