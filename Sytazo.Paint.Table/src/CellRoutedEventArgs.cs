/*
 * Routed event argument types that a table cell raises. Each passes the cell to the base
 * constructor as the event source and adds one settable payload: a click point, a content height
 * for a row, dragged border-line offsets, or a keyboard move direction.
 */
using System.Windows;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 单元格被点击的事件参数
    /// </summary>
    public class CellRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Only the routed event and source are set here; ClickPoint stays at the default (0,0)
        /// until the raiser assigns it.
        /// </summary>
        public CellRoutedEventArgs(RoutedEvent routedEvent, TableCell source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 点击位置，相对于单元格的文本区域
        /// </summary>
        public Point ClickPoint { get; set; }
    }

    /// <summary>
    /// 单元格内容高度变化的事件参数
    /// </summary>
    public class ContentChangedRoutedEventArgs : RoutedEventArgs
    {
        public ContentChangedRoutedEventArgs(RoutedEvent routedEvent, TableCell source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 单元格所在行（从 1 开始）
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// 内容需要的高度（含上下留白）
        /// </summary>
        public double Height { get; set; }
    }

    /// <summary>
    /// 拖动单元格边线调整行高或列宽的事件参数；两项都为空表示没有调整。
    /// </summary>
    public class ContentSizeChangedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// RowData and ColumnData are separate nullable tuples and both start null, so handlers
        /// must check HasValue on each before using it.
        /// </summary>
        public ContentSizeChangedRoutedEventArgs(RoutedEvent routedEvent, TableCell source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 被拖动的行线（其上方的行号，0 为表格上边）与拖动距离
        /// </summary>
        public (int Row, double Offset)? RowData { get; set; }

        /// <summary>
        /// 被拖动的列线（其左侧的列号，0 为表格左边）与拖动距离
        /// </summary>
        public (int Column, double Offset)? ColumnData { get; set; }
    }

    /// <summary>
    /// 用键盘把选中移到相邻单元格的事件参数
    /// </summary>
    public class SelectionChangedRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Position keeps the CellPosition default unless the raiser sets it after construction.
        /// </summary>
        public SelectionChangedRoutedEventArgs(RoutedEvent routedEvent, TableCell source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// 要移到的方向
        /// </summary>
        public CellPosition Position { get; set; }
    }
}
