/*
 * Snapshot of a table's cell grid, row heights and column widths. The constructor copies each row
 * and both size lists into new lists, so later changes to the source sequences do not reach it.
 * The TableCell objects themselves are shared, not copied.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格数据
    /// </summary>
    internal class TableCoreData
    {
        public TableCoreData(IEnumerable<IEnumerable<TableCell>> cells, IEnumerable<double> rowHeights, IEnumerable<double> columnWidths)
        {
            this.Cells = cells.Select(x => x.ToList()).ToList();
            this.ColumnWidths = columnWidths.ToList();
            this.RowHeights = rowHeights.ToList();
        }

        /// <summary>
        /// 单元格数据
        /// </summary>
        public List<List<TableCell>> Cells { get; }

        /// <summary>
        /// 行数据
        /// </summary>
        public List<double> RowHeights { get; }

        /// <summary>
        /// 列数据
        /// </summary>
        public List<double> ColumnWidths { get; }
    }
}
