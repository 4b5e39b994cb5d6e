using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// A table as shown on a canvas or slide: its selection, adorner, sorting, visual tree and
    /// undo.
    /// </summary>
    public interface ITableElement : ITable
    {
        /// <summary>
        /// 初始化宽度
        /// </summary>
        public double InitialWidth { get; }

        /// <summary>
        /// 初始化高度
        /// </summary>
        public double InitialHeight { get; }

        /// <summary>
        /// 自身交互是否有效
        /// </summary>
        bool IsSelfInteractionEnabled { get; set; }

        /// <summary>
        /// 排序管理器
        /// </summary>
        SortManager SortManager { get; }

        /// <summary>
        /// 是否为投影片元素
        /// </summary>
        bool IsSlideElement { get; set; }

        /// <summary>
        /// 是否正在显示表格
        /// </summary>
        bool IsDisplaying { get; set; }

        /// <summary>
        /// 表格装饰层
        /// </summary>
        TableAdorner Adorner { get; set; }

        /// <summary>
        /// 表头行支持垂直调整
        /// </summary>
        bool CanHeaderRowVerticalAdjust { get; set; }

        /// <summary>
        /// 表头列支持水平调整
        /// </summary>
        bool CanHeaderColumnHorizontalAdjust { get; set; }

        /// <summary>
        /// 排序控制器
        /// </summary>
        SortController SortCtrl { get; }

        /// <summary>
        /// 选中的区域
        /// </summary>
        IndexRect SelectedIndexRect { get; set; }

        /// <summary>
        /// 获取撤销与重做区域
        /// </summary>
        /// <returns></returns>
        ElementUndoRedoProvider GetUndoRedo();

        /// <summary>
        /// 在视觉树中移除单元格
        /// </summary>
        /// <param name="cell"></param>
        void RemoveCellFromVisualTree(TableCell cell);

        /// <summary>
        /// 在视觉树中添加单元格
        /// </summary>
        /// <param name="cell"></param>
        void AddCellToVisualTree(TableCell cell);

        /// <summary>
        /// 判断单元格是否存在于视觉树
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        bool IsCellExistAtVisualTree(TableCell cell);

        /// <summary>
        /// 通过行与列设置表格大小
        /// </summary>
        void SetSizeFromRowAndColumn();

        /// <summary>
        /// 清除选中的单元格
        /// </summary>
        void ClearSelectedCells();

        /// <summary>
        /// 刷新单元格聚焦框
        /// </summary>
        void RefreshFocusRectangle();

        /// <summary>
        /// 显示单元格聚焦框
        /// </summary>
        /// <param name="show"></param>
        void ShowFocusRectangle(bool show);

        /// <summary>
        /// 创建单元格
        /// </summary>
        /// <param name="cellWidth"></param>
        /// <param name="cellHeight"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        TableCell CreateCell(double cellWidth, double cellHeight, int row, int column);

        /// <summary>
        /// 选中单元格
        /// </summary>
        /// <param name="cell"></param>
        void SelectCell(TableCell cell);

        /// <summary>
        /// 刷新装饰层布局
        /// </summary>
        void RefreshDecoratorLayout();

        /// <summary>
        /// 通过单元格的选中情况设置表格装饰项的状态
        /// </summary>
        /// <param name="selectedCells"></param>
        void SetDecoratorItemStateBySelectedCells(IEnumerable<TableCell> selectedCells);

        /// <summary>
        /// 更新表格边框
        /// </summary>
        void UpdateTableBorder();

        /// <summary>
        /// 设置行默认边框样式
        /// </summary>
        /// <param name="row"></param>
        void SetDefauleTableCellBorderOfRow(int row);

        /// <summary>
        /// 设置列默认边框样式
        /// </summary>
        /// <param name="column"></param>
        void SetDefauleTableCellBorderOfColumn(int column);
    }
}
