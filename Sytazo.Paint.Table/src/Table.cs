using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Table.Extensions;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Adds selection, skin, configuration and size to the table data.
    /// </summary>
    public interface ITable : ITableData
    {
        /// <summary>
        /// 选中的单元格
        /// </summary>
        List<TableCell> SelectedCells { get; }

        /// <summary>
        /// 表格皮肤
        /// </summary>
        TableSkin Skin { get; set; }

        /// <summary>
        /// 表格配置器
        /// </summary>
        public ITableConfigure TableConfigure { get; }

        /// <summary>
        /// The table's overall size.
        /// </summary>
        Size TableSize { get; }
    }

    /// <summary>
    /// The cells as rows of columns: TableCells[row][column]. RowHeights should have RowCount
    /// entries and ColumnWidths ColumnCount entries.
    /// </summary>
    public interface ITableData
    {
        /// <summary>
        /// 获取二维数组存放单元格数据
        /// </summary>
        List<List<TableCell>> TableCells { get; }

        /// <summary>
        /// 行高数组
        /// </summary>
        List<double> RowHeights { get; set; }

        /// <summary>
        /// 列宽数组
        /// </summary>
        List<double> ColumnWidths { get; set; }

        /// <summary>
        /// 获取列数
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// 获取行数
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// 是否含有表格
        /// </summary>
        bool ContainHeader { get; }

        /// <summary>
        /// 单元格水平填充
        /// </summary>
        double CellHPadding { get; set; }

        /// <summary>
        /// 单元格垂直填充
        /// </summary>
        double CellVPadding { get; set; }
    }

    /// <summary>
    /// Default layout sizes. The header row is 6 taller than a normal row, 62 against 56.
    /// </summary>
    public static class TableLayoutHelper
    {
        /// <summary>
        /// 表格常规行高    单位mm
        /// </summary>
        public const double DefaultRowHeight = 56;
        /// <summary>
        /// 表格常规表头行高
        /// </summary>
        public const double DefaultHeaderHeight = 62;

        /// <summary>
        /// 表格常规列宽单位mm
        /// </summary>
        public const double DefaultColumnWidth = 100;

        /// <summary>
        /// 设备移动偏移值
        /// </summary>
        public const double DeviceMoveOffset = 20;
    }
}
