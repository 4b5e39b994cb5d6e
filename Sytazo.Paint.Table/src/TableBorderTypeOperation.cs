/*
 * Undo and redo for changing the table's line dash style. Both directions go through
 * SetBorderType. It writes the style to the skin, applies the matching per-cell border style info,
 * then redraws the table border and the focus rectangle. Redo then clears the skin type, while
 * undo puts back the type saved before the change.
 */
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework.Operations;


namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格线条样式变更命令
    /// </summary>
    public class TableBorderTypeOperation : ElementOperation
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
        /// 原始线条样式
        /// </summary>
        private readonly DashStyleType _oldValue;

        /// <summary>
        /// 现线条样式
        /// </summary>
        private readonly DashStyleType _newValue;

        /// <summary>
        /// 原始皮肤类型
        /// </summary>
        private readonly TableSkinType? _oldSkinType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableBorderTypeOperation(TableElement table, DashStyleType oldValue, DashStyleType newValue, TableSkinType? oldSkinType, TableCellsBorderStyleInfo oldStyleInfo, TableCellsBorderStyleInfo newStyleInfo) : base(table)
        {
            _oldStyle = oldStyleInfo;
            _newStyle = newStyleInfo;
            _table = table;
            _oldValue = oldValue;
            _newValue = newValue;
            _oldSkinType = oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnUndo()
        {
            SetBorderType(_oldValue, _oldStyle);
            // Restored after SetBorderType, so the skin type is reset only once the old line style
            // is back in place.
            _table.Skin.TableSkinType = _oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            SetBorderType(_newValue, _newStyle);
            // Redo always leaves the skin type null; undo restores the stored value, which may
            // itself be null.
            _table.Skin.TableSkinType = null;
        }

        /// <summary>
        /// 设置线条样式
        /// </summary>
        private void SetBorderType(DashStyleType type, TableCellsBorderStyleInfo styleInfo)
        {
            // Values are set first, the skin line style and then the per-cell borders; the two
            // redraw calls follow so they draw with the new values.
            _table.Skin.BorderType = type;
            _table.SetTableCellBorder(styleInfo);
            _table.UpdateTableBorder();
            _table.RefreshFocusRectangle();
        }
    }
}
