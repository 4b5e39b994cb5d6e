using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Callers are expected to check CanMerge or CanUnmerge before calling the matching operation.
    /// Merging takes many cells, but unmerging takes one cell.
    /// </summary>
    public interface IMergeCellOperator
    {
        /// <summary>
        /// 是否可以合并单元格
        /// </summary>
        /// <param name="cells"></param>
        /// <returns></returns>
        bool CanMerge(List<TableCell> cells);

        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="cells"></param>
        void MergeCells(List<TableCell> cells);

        /// <summary>
        /// 是否可以拆分单元格
        /// </summary>
        /// <param name="cells"></param>
        /// <returns></returns>
        bool CanUnmerge(List<TableCell> cells);

        /// <summary>
        /// 拆分单元格
        /// </summary>
        /// <param name="cell"></param>
        void UnmergeCell(TableCell cell);
    }
}
