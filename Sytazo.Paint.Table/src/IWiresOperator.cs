using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Inserts and deletes rows and columns. The position says which side of the given index the
    /// new line goes.
    /// </summary>
    public interface IWiresOperator
    {
        #region 插入行与列

        /// <summary>
        /// 插入一行
        /// </summary>
        /// <param name="row"></param>
        /// <param name="height"></param>
        /// <param name="position"></param>
        void InsertRow(int row, double height, CellPosition position);

        /// <summary>
        /// 插入一列
        /// </summary>
        /// <param name="column"></param>
        /// <param name="width"></param>
        /// <param name="position"></param>
        void InsertColumn(int column, double width, CellPosition position);

        #endregion

        #region 删除行列

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="deleteRows"></param>
        void DeleteRow(List<int> deleteRows);

        /// <summary>
        /// 删除列
        /// </summary>
        /// <param name="deleteColumns"></param>
        void DeleteColumn(List<int> deleteColumns);

        #endregion
    }
}
