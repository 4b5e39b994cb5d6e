/*
 * Inserts a row or column at one index, and deletes rows or columns given as an index list.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    public interface IWiresOperator
    {
        void InsertRow(int row);

        void InsertColumn(int column);

        void DeleteRow(List<int> deleteRows);

        void DeleteColumn(List<int> deleteColumns);
    }
}
