/*
 * Undo and redo for changing the table's line colour. Both directions go through SetStroke. It
 * writes the brush to the skin, applies the matching per-cell border style info, then redraws the
 * table border and the focus rectangle. Redo then clears the skin type, while undo puts back the
 * type saved before the change.
 */
using Sytazo.Paint.Framework.Operations;
using System.Windows.Media;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格线条颜色变更命令
    /// </summary>
    public class TableStrokeOperation : ElementOperation
    {
        /// <summary>
        /// 原始边框样式
        /// </summary>
        private readonly TableCellsBorderStyleInfo _oldStyle;

        /// <summary>
        /// 新边框样式
        /// </summary>
        private readonly TableCellsBorderStyleInfo _newStyle;

        /// <summary>
        /// 当前表格
        /// </summary>
        private readonly TableElement _table;

        /// <summary>
        /// 原始边框颜色
        /// </summary>
        private readonly Brush _oldBrush;

        /// <summary>
        /// 新边框颜色
        /// </summary>
        private readonly Brush _newBrush;

        /// <summary>
        /// 原始皮肤类型
        /// </summary>
        private readonly TableSkinType? _oldSkinType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableStrokeOperation(TableElement table, Brush oldBrush, Brush newBrush, TableSkinType? oldSkinType, TableCellsBorderStyleInfo oldStyleInfo, TableCellsBorderStyleInfo newStyleInfo) : base(table)
        {
            _oldStyle = oldStyleInfo;
            _newStyle = newStyleInfo;
            _table = table;
            _oldBrush = oldBrush;
            _newBrush = newBrush;
            _oldSkinType = oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            SetStroke(_oldBrush, _oldStyle);
            // Restored after SetStroke, so the skin type comes back only once the old colour and
            // cell borders are in place.
            _table.Skin.TableSkinType = _oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            SetStroke(_newBrush, _newStyle);
            // Redo always leaves the skin type null; undo restores the stored value, which may
            // itself be null.
            _table.Skin.TableSkinType = null;
        }

        /// <summary>
        /// 设置线条颜色
        /// </summary>
        private void SetStroke(Brush stroke, TableCellsBorderStyleInfo styleInfo)
        {
            // The brush is set on the skin before the per-cell borders are applied; the two redraw
            // calls follow so they use the new values.
            _table.Skin.Stroke = stroke;
            _table.SetTableCellBorder(styleInfo);
            _table.UpdateTableBorder();
            _table.RefreshFocusRectangle();
        }
    }
}
