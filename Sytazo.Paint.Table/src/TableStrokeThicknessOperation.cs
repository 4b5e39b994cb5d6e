/*
 * Undo and redo for changing the table's line thickness. Both directions go through
 * SetStrokeThickness. It writes the value to the skin, applies the matching per-cell border style
 * info, then redraws the table border and the focus rectangle. Redo then clears the skin type,
 * while undo puts back the type saved before the change.
 */
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格线条宽度变更命令
    /// </summary>
    public class TableStrokeThicknessOperation : ElementOperation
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
        /// 原始线条宽度
        /// </summary>
        private readonly double _oldValue;

        /// <summary>
        /// 现线条宽度
        /// </summary>
        private readonly double _newValue;

        /// <summary>
        /// 原始皮肤类型
        /// </summary>
        private readonly TableSkinType? _oldSkinType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TableStrokeThicknessOperation(TableElement table, double oldValue, double newValue, TableSkinType? oldSkinType, TableCellsBorderStyleInfo oldStyleInfo, TableCellsBorderStyleInfo newStyleInfo) : base(table)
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
            SetStrokeThickness(_oldValue, _oldStyle);
            // Restored after SetStrokeThickness, so the skin type comes back only once the old
            // thickness and cell borders are in place.
            _table.Skin.TableSkinType = _oldSkinType;
        }

        /// <inheritdoc />
        protected override void OnRedo()
        {
            SetStrokeThickness(_newValue, _newStyle);
            // Redo always leaves the skin type null; undo restores the stored value, which may
            // itself be null.
            _table.Skin.TableSkinType = null;
        }

        /// <summary>
        /// 设置线条宽度
        /// </summary>
        private void SetStrokeThickness(double thickness, TableCellsBorderStyleInfo styleInfo)
        {
            // The thickness is set on the skin before the per-cell borders are applied; the two
            // redraw calls follow so they use the new values.
            _table.Skin.StrokeThickness = thickness;
            _table.SetTableCellBorder(styleInfo);
            _table.UpdateTableBorder();
            _table.RefreshFocusRectangle();
        }
    }
}
