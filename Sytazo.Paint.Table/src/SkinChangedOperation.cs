using Sytazo.Paint.Framework.Operations;
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 更换皮肤命令
    /// </summary>
    public class SkinChangedOperation : ElementOperation
    {
        /// <summary>
        /// 原始边框样式
        /// </summary>
        private readonly TableCellsBorderStyleInfo _oldCellStyle;

        /// <summary>
        /// 新边框样式
        /// </summary>
        private readonly TableCellsBorderStyleInfo _newCellStyle;

        /// <summary>
        /// 当前表格
        /// </summary>
        private readonly TableElement _table;

        /// <summary>
        /// 单元格列表
        /// </summary>
        private readonly List<TableCell> _tableCells;

        /// <summary>
        /// 皮肤信息
        /// </summary>
        private readonly TableSkin _newSkin;

        /// <summary>
        /// 单元格背景色是否自定了
        /// </summary>
        private readonly List<bool> _oldCellCustoms;

        /// <summary>
        /// 单元格背景色
        /// </summary>
        private readonly List<Brush?> _oldCellBrushes;

        /// <summary>
        /// 原始皮肤类型
        /// </summary>
        private readonly TableSkin _oldSkin;

        /// <inheritdoc />
        public SkinChangedOperation(TableElement table, TableSkin oldSkin, TableSkin newSkin, List<TableCell> tableCells, List<bool> oldCellCustoms, List<Brush?> oldCellBrushes, TableCellsBorderStyleInfo oldStyle, TableCellsBorderStyleInfo newStyle) : base(table)
        {
            _oldCellStyle = oldStyle;
            _newCellStyle = newStyle;
            _table = table;
            _oldSkin = oldSkin;
            _tableCells = tableCells;
            _oldCellCustoms = oldCellCustoms;
            _oldCellBrushes = oldCellBrushes;
            _newSkin = newSkin;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            // The old skin is assigned first. Then each cell's background is compared and put
            // back, and its custom-background flag is restored.
            _table.Skin = _oldSkin;
            for (var i = 0; i < _tableCells.Count; i++)
            {
                var cell = _tableCells[i];
                // Brushes are compared by their ToString text. A null background is always reset.
                // An unchanged brush is skipped.
                if (cell.Background == null || cell.Background.ToString() != _oldCellBrushes[i]?.ToString())
                {
                    // Pairs by index, so _oldCellBrushes must match _tableCells in order and
                    // count.
                    cell.SetDiffBackground(_oldCellBrushes[i]);
                }
                cell.CustomBackgroundSetted = _oldCellCustoms[i];
            }

            _table.SetTableCellBorder(_oldCellStyle);
            _table.UpdateTableBorder();
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            // Redo sets only the skin and border styles. Cell backgrounds are not touched here.
            _table.Skin = _newSkin;

            _table.SetTableCellBorder(_newCellStyle);
            _table.UpdateTableBorder();
        }
    }
}
