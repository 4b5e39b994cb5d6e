/*
 * Records a row that has already been inserted. The constructor captures that row's cells and
 * takes the height as a parameter. Undo hands the row number to the table's wires operation to
 * delete it. Redo inserts the captured row and its height back at the same position, then
 * recomputes size and cell data and clears the selection.
 */
using System.Collections.Generic;
using System.Linq;


using static Sytazo.Paint.Table.TableDataExtension;
using static Sytazo.Paint.Table.TableExtension;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 插入行/命令
    /// </summary>
    public class InsertRowOperation : CommonOperation
    {
        private readonly ITableElement _table;

        /// <summary>
        /// One-based row number: list positions use _insertRow - 1, so row 1 is index 0.
        /// </summary>
        private readonly int _insertRow;

        private readonly List<TableCell> _rows;

        private readonly double _rowHeight;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public InsertRowOperation(ITableElement table, int insertRow, double height) : base(table)
        {
            _table = table;
            _insertRow = insertRow;
            _rows = table.TableCells[insertRow - 1].ToList();
            _rowHeight = height;
        }

        /// <summary>
        /// 重写undo
        /// </summary>
        public override void Undo()
        {
            _table.TableConfigure.WiresOperation.DeleteRow(new List<int>() {_insertRow});
        }

        /// <summary>
        /// 重写redo
        /// </summary>
        public override void Redo()
        {
            _table.TableCells.Insert(_insertRow - 1, _rows);
            // The height goes in at the same index as the cell row, keeping RowHeights aligned
            // with TableCells.
            _table.RowHeights.Insert(_insertRow - 1, _rowHeight);
            _table.SetSizeFromRowAndColumn();
            SetTableDataToInitState();
            _table.ClearSelectedCells();
        }
    }
}
