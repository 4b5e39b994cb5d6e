/*
 * Pairs a check with an action: merging takes a list of cells, while demerging takes a single
 * cell.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    public interface IMergeCellOperator
    {
        bool CanMerge(List<TableCell> cells);

        void MergeCells(List<TableCell> cells);
        bool CanDemerge(TableCell cell);
        void DemergeCell(TableCell cell);
    }
}
