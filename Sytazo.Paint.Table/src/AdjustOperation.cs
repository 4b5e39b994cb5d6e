/*
 * Records a table's row heights and column widths when the operation is built, so that undo can
 * restore them. Redo runs the table's automatic fitting again, either by column width or by row
 * height. Undo assigns copies of the saved lists back to the table, resizes the table from them,
 * lays out every cell again, and then redraws the border and the focus rectangle.
 */
using System.Linq;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格自适应操作
    /// </summary>
    public class AdjustOperation : ElementOperation
    {
        private readonly TableElement table;
        private readonly System.Collections.Generic.List<double> copyRowHeights;
        private readonly System.Collections.Generic.List<double> copyColumnWidths;
        private readonly TableAdaptationType type;

        /// <summary>
        /// 表格自适应
        /// </summary>
        /// <param name="table">表格</param>
        /// <param name="type">类型</param>
        public AdjustOperation(TableElement table, TableAdaptationType type) : base(table)
        {
            this.table = table;
            this.type = type;
            // The snapshot is taken in the constructor, so the operation has to be created before
            // the fitting changes the sizes. ToList copies the lists, so later edits to the table
            // do not reach them.
            copyRowHeights = table.RowHeights.ToList();
            copyColumnWidths = this.table.ColumnWidths.ToList();
        }

        protected override void OnUndo()
        {
            // Fresh copies are assigned here, so the table never holds the snapshot lists
            // themselves and repeated undo/redo cycles keep the saved values intact.
            table.RowHeights = copyRowHeights.ToList();
            table.ColumnWidths = copyColumnWidths.ToList();
            table.SetSizeFromRowAndColumn();
            table.TableCells.ForEach(x =>
            {
                x.ForEach(y => { table.UpdateCellLayout(y, false); });
            });
            table.UpdateTableBorder();
            table.RefreshFocusRectangle();
        }

        protected override void OnRedo()
        {
            // Any type other than Width falls through to fitting by row height.
            if (type == TableAdaptationType.Width)
            {
                table.TableAdaptation.AdjustByColumnWidth();
            }
            else
            {
                table.TableAdaptation.AdjustByRowHeight();
            }
        }
    }
}
