/*
 * Records a column that has already been inserted so it can be removed and added again. The
 * constructor captures that column's cell from every row and copies the current row heights and
 * column widths as the post-insert state. The caller supplies the sizes and cell infos that undo
 * returns to. Undo takes the cells out of each row and the visual tree, then restores sizes and
 * cell data. Redo puts the same cell objects back at the same index and restores the post-insert
 * sizes.
 */
using System.Collections.Generic;
using System.Linq;


using static Sytazo.Paint.Table.TableDataExtension;
using static Sytazo.Paint.Table.TableExtension;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 插入列/命令
    /// </summary>
    public class InsertColumnOperation : CommonOperation
    {
        private readonly ITableElement _table;

        /// <summary>
        /// One-based column number: every list index uses _column - 1, so column 3 is index 2 in
        /// each row.
        /// </summary>
        private readonly int _column;

        private readonly List<TableCell> _cells;

        private readonly (List<double> rowHeights, List<double> columnWidths) _oldData;

        private readonly (List<double> rowHeights, List<double> columnWidths) _newData;

        private readonly List<List<CellInfo>> _oldInfos;

        /// <summary>
        /// 构造函数
        /// </summary>
        public InsertColumnOperation(ITableElement table, int column, List<List<CellInfo>> oldInfos, (List<double> rowHeights, List<double> columnWidths) oldData) : base(table)
        {
            _table = table;
            _column = column;
            // Holds one cell per row, in row order, so index i here pairs with row i in Redo.
            _cells = table.TableCells.Select(x => x[column - 1]).ToList();
            _newData = (_table.RowHeights.ToList(), _table.ColumnWidths.ToList());
            _oldData = oldData;
            _oldInfos = oldInfos;
        }

        /// <summary>
        /// 重写undo删除
        /// </summary>
        public override void Undo()
        {
            _table.TableCells.ForEach(x => x.RemoveAt(_column - 1));
            _cells.ForEach(x => _table.RemoveCellFromVisualTree(x));
            // ToList assigns a fresh copy, so later edits to the table's lists leave the saved
            // snapshot intact for the next undo.
            _table.RowHeights = _oldData.rowHeights.ToList();
            _table.ColumnWidths = _oldData.columnWidths.ToList();
            _table.SetSizeFromRowAndColumn();
            SetTableDataByCellInfos(_oldInfos);
            _table.ClearSelectedCells();
        }

        /// <summary>
        /// 重写redo插入
        /// </summary>
        public override void Redo()
        {
            for (var i = 0; i < _table.RowCount; ++i)
            {
                // Each row i gets back the cell taken from row i in the constructor, at the same
                // one-based position.
                _table.TableCells[i].Insert(_column - 1, _cells[i]);
            }

            _table.RowHeights = _newData.rowHeights.ToList();
            _table.ColumnWidths = _newData.columnWidths.ToList();
            _table.SetSizeFromRowAndColumn();
            SetTableDataToInitState();
            _table.ClearSelectedCells();
        }
    }
}
