/*
 * Extension methods that measure, hit-test and rearrange a table grid held as TableCells, a list
 * of rows parallel to ColumnWidths and RowHeights, where each cell's Row and Column are 1-based.
 * Position helpers sum those size lists into cell offsets, sizes and row or column indexes under a
 * point. Min-size helpers measure each cell editor's document. Merge helpers walk the
 * HorizonMerged and VerticalMerged flags back to a span's start cell and collect the rows or
 * columns that merges tie together. The reorder methods first check the target gap, then move
 * cells and sizes together, while UpdateCellsColumnAndRow renumbers cells from their list
 * positions.
 */
using Sytazo.Windows.TextEditorPlus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Table
{
    public static class TableDataExtension
    {
        /// <summary>
        /// 更新单元格的布局信息
        /// <para>适用于削除行列，新插入行列</para>
        /// </summary>
        /// <param name="table"></param>
        /// <param name="cell"></param>
        public static void UpdateCellLayout(this ITableData table, TableCell cell, bool setMinHeight = false)
        {
            // Width and height are recomputed first from the columns and rows the cell spans, so
            // MinHeight is then compared against the new Height.
            cell.CellWidth = GetCellWidth(table, cell);
            cell.Height = GetCellHeight(table, cell);
            // Unless setMinHeight is passed, MinHeight only drops here: a cell whose new Height is
            // below its old MinHeight takes that Height as its minimum.
            if (setMinHeight || cell.Height < cell.MinHeight)
                cell.MinHeight = cell.Height;
            cell.Margin = table.GetMarginFromRowAndColumn(cell.Row, cell.Column);
        }

        /// <summary>
        /// Row and column are 1-based; left and top are the summed widths of the columns and
        /// heights of the rows before them, and right and bottom stay 0.
        /// </summary>
        public static Thickness GetMarginFromRowAndColumn(this ITableData table, int row, int column)
        {
            double left = table.GetXValueFromColumn(column);
            double top = table.GetYValueFromRow(row);
            return new Thickness(left, top, 0, 0);
        }

        public static double GetCellWidth(this ITableData table, TableCell cell)
        {
            double width = 0;
            // Sums the widths of the 1-based columns the span covers; the i <= ColumnCount bound
            // cuts off a span reaching past the last column, e.g. Column 3 with ColumnSpan 2 in a
            // 3-column table sums only column 3.
            for (int i = cell.Column; i < (cell.Column + cell.ColumnSpan) && i <= table.ColumnCount; i++)
            {
                width += table.ColumnWidths[i - 1];
            }
            return width;
        }

        public static double GetCellHeight(this ITableData table, TableCell cell)
        {
            double height = 0;
            // Same as the width: rows Row to Row+RowSpan-1, cut off at RowCount.
            for (int i = cell.Row; i < (cell.Row + cell.RowSpan) && i <= table.RowCount; i++)
            {
                height += table.RowHeights[i - 1];
            }
            return height;
        }

        public static double GetXValueFromColumn(this ITableData table, int column)
        {
            double x = 0;
            // Adds the widths of all columns left of the 1-based column; e.g. widths 50, 80, 30
            // and column 3 give 130, while column 1 gives 0.
            for (int i = 0; i < column - 1; i++)
                x += table.ColumnWidths[i];

            return x;
        }

        public static double GetYValueFromRow(this ITableData table, int row)
        {
            double y = 0;
            // The top of a 1-based row is the sum of the heights of the rows above it.
            for (int i = 0; i < row - 1; i++)
                y += table.RowHeights[i];

            return y;
        }

        /// <summary>
        /// Grows the given heights so that each vertical span's start cell fits its document. Keys
        /// are 1-based row numbers and must include every row a span covers, or the lookup throws
        /// KeyNotFoundException. The dictionary is changed in place and its values are returned.
        /// </summary>
        public static List<double> GetRowHeightsByMergedCell(this ITableData table, Dictionary<int, double> heights)
        {
            table.TableCells.ForEach(list =>
            {
                list.ForEach(c =>
                {
                    //先只处理高度集中在一行的情况
                    if (c.HorizonMerged || c.VerticalMerged || c.RowSpan <= 1)
                        return;

                    // The span needs the document height plus the table's vertical padding.
                    var minHeight = c.CellEditor.DocumentSize.Height + table.CellVPadding;
                    double totalHeight = 0;

                    //复杂的情况，左右和上下混合的合并单元格，需要计算大矩形的高度
                    for (int row = c.Row; row < (c.Row + c.RowSpan); row++)
                    {
                        totalHeight += heights[row];
                    }

                    if (totalHeight < minHeight)
                    {
                        //把差距平均分配到每行
                        var dis = (minHeight - totalHeight) / c.RowSpan;
                        for (int row = c.Row; row < (c.Row + c.RowSpan); row++)
                        {
                            heights[row] += dis;
                        }

                    }

                });
            });
            return heights.Values.ToList();
        }

        /// <summary>
        /// 计算列宽，算出该列单元格中最宽的一项
        /// </summary>
        /// <param name="table"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static double GetColumnMinWidth(this ITableData table, int column)
        {
            // Column is 1-based; 0 is taken as the first column.
            if (column == 0)
                column = 1;
            // Starting at double.MinValue, the result stays at that value if every cell in the
            // column is covered by a merge.
            double minWidth = double.MinValue;
            for (int i = 0; i < table.RowCount; i++)
            {
                var cell = table.TableCells[i][column - 1];
                // Cells covered by a horizontal or vertical merge are not measured.
                if (cell.HorizonMerged || cell.VerticalMerged)
                    continue;
                //计算cell的最小width，就是计算文档中最宽的一行
                var documentMinWidth = cell.CellEditor.CalcDocumentMinWidth();
                // The column must fit the widest line of each cell's document plus that cell's
                // remark width.
                minWidth = Math.Max(minWidth, documentMinWidth + cell.GetRemarkWidth());
            }
            return minWidth;
        }
        /// <summary>
        /// Given a covered cell's 1-based row and column, walks up the same column from the row
        /// above and returns the first cell not flagged VerticalMerged, which is the span's start;
        /// if none is found the flags are inconsistent and it throws.
        /// </summary>
        public static TableCell FindVerticalMergeStartCell(this ITableData table, int row, int column)
        {
            TableCell targetCell = null;
            //从下往上找最近的cell
            for (int i = row - 2; i >= 0; i--)
            {
                var cell = table.TableCells[i][column - 1];
                if (!cell.VerticalMerged)
                {
                    targetCell = cell;
                    break;
                }
            }
            return targetCell ?? throw new InvalidOperationException("数据已经错乱，出现了逻辑上不会出现的null情况");
        }

        /// <summary>
        /// Mirror of the vertical search: walks left along the same row, starting at the column to
        /// the left, to the first cell not flagged HorizonMerged.
        /// </summary>
        public static TableCell FindHorizonMergeStartCell(this ITableData table, int row, int column)
        {
            TableCell targetCell = null;
            //从右往左找最近的cell
            for (int i = column - 2; i >= 0; i--)
            {
                var cell = table.TableCells[row - 1][i];
                if (!cell.HorizonMerged)
                {
                    targetCell = cell;
                    break;
                }
            }
            return targetCell ?? throw new InvalidOperationException("数据已经错乱，出现了逻辑上不会出现的null情况");
        }

        /// <summary>
        /// 计算行高,非垂直单元格的最高一项
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static double GetRowMinHeight(this ITableData table, int row)
        {
            //由于row是0开始的，但是TableData是1开始的
            if (row == 0)
                row = 1;
            // Row is 1-based, with 0 taken as the first row; the result is the largest need among
            // the row's cells, with a floor of 1.
            double maxHeight = double.MinValue;
            //是否有一列全满了RowSpan
            bool fullRowSpan = table.TableCells[row - 1].All(x => x.RowSpan > 1 && !x.VerticalMerged);
            //2020/3/9：一个表格一行单元格虽然没有垂直合并过，但是其他行都垂直合并过了，
            //导致了出现0高度的BUG，所以这种情况下需要设置最小高度为ActualHeight的大小

            for (int i = 0; i < table.TableCells[row - 1].Count; i++)
            {
                var cell = table.TableCells[row - 1][i];
                double height = double.MinValue;
                // A covered cell takes the start cell's document height at its current width,
                // minus the heights of every other row in the span, plus padding: this is what
                // remains for this row to hold. E.g. a 3-row span with document height 100 and
                // other rows of 30 and 20 asks this row for 50 plus padding.
                if (cell.VerticalMerged)
                {
                    var startCell = table.FindVerticalMergeStartCell(cell.Row, cell.Column);
                    height = startCell.CellEditor.CalcDocumentHeightWithExactWidth(startCell.CellEditor.Width);
                    //因为是垂直合并的，所以需要减去已经加过的height
                    for (int j = 0; j < startCell.RowSpan; j++)
                    {
                        var index = startCell.Row - 1 + j;
                        if (index == cell.Row - 1)
                            continue;
                        height -= table.RowHeights[index];
                    }
                    height += table.CellVPadding;
                }
                else if ((!fullRowSpan && cell.RowSpan == 1) || (fullRowSpan))
                {
                    // Ordinary single-row cells need their document height plus padding. Start
                    // cells spanning several rows stay at double.MinValue and do not count, unless
                    // every cell in the row is such a start cell; then each is measured as if it
                    // had to fit this row alone.
                    height = cell.CellEditor.CalcDocumentHeightWithExactWidth(cell.CellEditor.Width) + table.CellVPadding;
                }
                maxHeight = Math.Max(maxHeight, height);
            }
            // The floor of 1 keeps a row whose cells were all skipped from returning
            // double.MinValue, and a row measuring 0 from having zero height.
            return Math.Max(maxHeight, 1);
        }

        /// <summary>
        /// 将单元格排序，比如（2,1），（1,1），（1,2），（2,2）转换为（1,1），（1,2），（2,1），（2,2）
        /// </summary>
        /// <returns></returns>
        public static List<List<TableCell>> SortTableCells(this ITableData table, List<TableCell> cells)
        {
            //行按照从上到下的顺序排出
            Dictionary<int, List<TableCell>> dict = new();
            //将单元格数据按照行分类起来
            foreach (var item in cells)
            {
                // Groups the cells by 1-based Row; order inside a group does not matter because
                // each group is sorted by Column below.
                if (dict.ContainsKey(item.Row))
                {
                    dict[item.Row].Add(item);
                }
                else
                {
                    dict.Add(item.Row, new List<TableCell> { item });
                }
            }
            dict = dict.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);

            //将单元格按照列的顺序排出
            var list = new List<List<TableCell>>();
            foreach (var item in dict)
            {
                // Each group is ordered by Column, so the result lists only the cells passed in,
                // row by row.
                var rowCells = item.Value.OrderBy(x => x.Column).ToList();
                list.Add(rowCells);
            }
            return list;
        }

        /// <summary>
        /// 通过位置获取行索引
        /// <para>用于判断拖拽后应该插入到哪一行</para>
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public static int GetRowIndexByPosition(this ITableData table, Point position)
        {
            // Returns the 0-based row whose band contains Y; a point within 0.01 of a boundary
            // counts as the upper row, and RowCount is returned below the last row. E.g. with
            // heights 20 and 30, Y 20 gives 0, Y 25 gives 1 and Y 60 gives 2.
            double totalHeight = 0;
            for (int i = 0; i < table.RowCount; i++)
            {
                totalHeight += table.RowHeights[i];
                if (Math.Abs(position.Y - totalHeight) < 0.01 || position.Y < totalHeight)
                {
                    return i;
                }
            }
            return table.RowCount;
        }

        /// <summary>
        /// 通过位置获取列索引
        /// <para>用于判断拖拽后应该插入到哪一列</para>
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public static int GetColumnIndexByPosition(this ITableData table, Point position)
        {
            // The same hit test across the columns, using X.
            double totalWidth = 0;
            for (int i = 0; i < table.ColumnCount; i++)
            {
                totalWidth += table.ColumnWidths[i];
                if (Math.Abs(position.X - totalWidth) < 0.01 || position.X < totalWidth)
                {
                    return i;
                }
            }
            return table.ColumnCount;
        }

        /// <summary>
        /// Returns the gap between rows that a drop lands in: the threshold for row i is that row's
        /// midpoint, so a point above it inserts before row i. E.g. heights 20 and 30 give
        /// thresholds 10 and 35, so Y 5 gives 0, Y 20 gives 1 and Y 40 gives 2, which is after the
        /// last row.
        /// </summary>
        public static int GetRowIndexByDragPosition(this ITableData table, Point position)
        {
            double totalHeight = 0;
            for (int i = 0; i < table.RowCount; i++)
            {
                if (i > 0)
                    //先加上上一行的一半
                    totalHeight += table.RowHeights[i - 1] / 2;
                totalHeight += table.RowHeights[i] / 2;
                if (position.Y < totalHeight)
                {
                    return i;
                }
            }
            return table.RowCount;
        }

        /// <summary>
        /// The same midpoint test for columns along X; gaps are counted like the toIndex of the
        /// reorder methods, with 0 before the first column and ColumnCount after the last.
        /// </summary>
        public static int GetColumnIndexByDragPosition(this ITableData table, Point position)
        {
            double totalWidth = 0;
            for (int i = 0; i < table.ColumnCount; i++)
            {
                if (i > 0)
                    totalWidth += table.ColumnWidths[i - 1] / 2;
                totalWidth += table.ColumnWidths[i] / 2;
                if (position.X < totalWidth)
                {
                    return i;
                }
            }
            return table.ColumnCount;
        }

        /// <summary>
        /// 获取合并列Index的方法
        /// <para>接收一个列index,然后找到里面是否有列左右合并，如果有则找到load list里</para>
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        private static List<int> GetCombinedColumnIndexList_Core(ITableData table, int columnIndex)
        {
            // columnIndex is 0-based, unlike the 1-based cell Column. The list starts with the
            // column itself; each row whose cell there belongs to a horizontal span then adds
            // every column of that span, found through the span's start cell.
            var list = new List<int>();
            list.Add(columnIndex);
            //遍历本列载list中
            for (int i = 0; i < table.RowCount; i++)
            {
                //列索引是用来找到文档数据TableCells的，所以用columnIndex
                var celll = table.TableCells[i][columnIndex];
                TableCell findedCell = null;
                if (celll.HorizonMerged)
                {
                    findedCell = table.FindHorizonMergeStartCell(celll.Row, celll.Column);
                }
                else if (celll.ColumnSpan > 1)
                {
                    findedCell = celll;
                }
                if (findedCell != null)
                {
                    //找到该列后，将list列表增加所跨越的列
                    for (int j = 0; j < findedCell.ColumnSpan; j++)
                    {
                        // Converts the 1-based Column to a 0-based index; Contains keeps
                        // duplicates out within this single call.
                        var addIndex = findedCell.Column + j - 1;
                        if (!list.Contains(addIndex))
                            list.Add(addIndex);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 使用递归的方式获取其他合并的列
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public static List<int> GetCombinedColumnIndexList(this ITableData table, int columnIndex)
        {
            // Grows the group outward until it stops changing. After each pass, if the largest
            // index changed, that column is expanded too; the same then runs from the smallest.
            // Example: one row merges 0-based columns 1 and 2, another row merges 2 and 3;
            // starting from 1 the first pass gives 1 and 2, expanding 2 adds 3, expanding 3 adds
            // nothing new, and the result is 1, 2, 3.
            var list = GetCombinedColumnIndexList_Core(table, columnIndex);
            list.Sort();
            int last = columnIndex;
            int first = columnIndex;
            while (list.Last() != last)
            {
                last = list.Last();
                list.AddRange(GetCombinedColumnIndexList_Core(table, last));
                list.Sort();
            }
            //这个是用来解决，合并列在第一列的问题
            while (list.First() != first)
            {
                first = list.First();
                list.AddRange(GetCombinedColumnIndexList_Core(table, first));
                list.Sort();
            }
            // Separate passes can add the same index more than once, so duplicates are dropped
            // here while the sorted order is kept.
            return list.Distinct().ToList();
        }

        /// <summary>
        /// 使用递归的方式获取其他合并的行
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public static List<int> GetCombinedRowIndexList(this ITableData table, int rowIndex)
        {
            // The same outward expansion for rows tied together by vertical merges, using 0-based
            // row indexes.
            var list = GetCombineRowIndexList_Core(table, rowIndex);
            list.Sort();
            int first = rowIndex;
            int last = rowIndex;
            while (list.Last() != last)
            {
                last = list.Last();
                list.AddRange(GetCombineRowIndexList_Core(table, last));
                list.Sort();
            }

            while (list.First() != first)
            {
                first = list.First();
                list.AddRange(GetCombineRowIndexList_Core(table, first));
                list.Sort();
            }
            return list.Distinct().ToList();
        }

        /// <summary>
        /// 获取合并行Index的方法
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private static List<int> GetCombineRowIndexList_Core(ITableData table, int rowIndex)
        {
            // Works like the column version: rowIndex is 0-based, and each vertical span crossing
            // the row adds all of its rows, converted from the 1-based Row.
            var list = new List<int>();
            list.Add(rowIndex);
            for (int i = 0; i < table.ColumnCount; i++)
            {
                var cell = table.TableCells[rowIndex][i];
                TableCell findedCell = null;
                if (cell.VerticalMerged)
                {
                    findedCell = table.FindVerticalMergeStartCell(cell.Row, cell.Column);
                }
                else if (cell.RowSpan > 1)
                {
                    findedCell = cell;
                }

                if (findedCell != null)
                {
                    for (int j = 0; j < findedCell.RowSpan; j++)
                    {
                        var addIndex = findedCell.Row + j - 1;
                        if (!list.Contains(addIndex))
                            list.Add(addIndex);
                    }
                }
            }
            return list;
        }

        public static void UpdateCellsColumnAndRow(this ITableData table)
        {
            // Rewrites every cell's Row and Column as 1-based values from its position in
            // TableCells, so cell coordinates match the lists after rows or columns have moved.
            for (int i = 0; i < table.RowCount; i++)
            {
                for (int j = 0; j < table.ColumnCount; j++)
                {
                    var cell = table.TableCells[i][j];
                    cell.Row = i + 1;
                    cell.Column = j + 1;
                }
            }
        }

        public static bool TryToChangeColumnOrderByIndex(this ITableData table, List<int> fromIndexes, int toIndex)
        {
            // toIndex is a gap from 0 to ColumnCount and fromIndexes are 0-based columns;
            // fromIndexes is sorted in place, which reorders the caller's list.
            if (!table.CanChangeColumnToIndex(toIndex, fromIndexes)) return false;
            fromIndexes.Sort();
            // Shifts the target past the moved columns that lie before it. E.g. moving 0 and 1 to
            // gap 4 of 5 columns gives 2: the remaining columns 2, 3, 4 sit at 0 to 2, and
            // inserting at 2 yields 2, 3, 0, 1, 4.
            toIndex -= fromIndexes.Count(x => x < toIndex);
            for (int i = 0; i < table.RowCount; i++)
            {
                // Cells are picked before any removal, so the indexes still refer to the original
                // row; they are then removed by reference and reinserted in ascending order.
                var removedCells = fromIndexes.Select(x => table.TableCells[i][x]).ToList();
                removedCells.ForEach(x => table.TableCells[i].Remove(x));
                for (int j = 0; j < fromIndexes.Count; j++)
                {
                    table.TableCells[i].Insert(toIndex + j, removedCells[j]);
                }
            }
            // Widths are moved the same way so they stay parallel to the cells; because
            // fromIndexes ascend, each earlier removal shifts the later indexes down by one, hence
            // fromIndexes[i] - i.
            var removedColumnWidth = fromIndexes.Select(x => table.ColumnWidths[x]).ToList();
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.ColumnWidths.RemoveAt(fromIndexes[i] - i);
            }
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.ColumnWidths.Insert(toIndex + i, removedColumnWidth[i]);
            }
            // Only list positions change; each cell's Row and Column still hold the old values.
            return true;
        }

        public static bool TryToChangeRowOrderByIndex(this ITableData table, List<int> fromIndexes, int toIndex)
        {
            // Rows move as whole lists, with the same target adjustment as for columns; row lists
            // and heights are moved separately but with identical indexes.
            if (!table.CanChangeRowToIndex(toIndex, fromIndexes)) return false;
            fromIndexes.Sort();
            toIndex -= fromIndexes.Count(x => x < toIndex);
            // Row lists are captured before removal, and fromIndexes[i] - i accounts for the rows
            // already taken out.
            var removedRows = fromIndexes.Select(x => table.TableCells[x]).ToList();
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.TableCells.RemoveAt(fromIndexes[i] - i);
            }
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.TableCells.Insert(toIndex + i, removedRows[i]);
            }
            var removedRowHeight = fromIndexes.Select(x => table.RowHeights[x]).ToList();
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.RowHeights.RemoveAt(fromIndexes[i] - i);
            }
            for (int i = 0; i < fromIndexes.Count; i++)
            {
                table.RowHeights.Insert(toIndex + i, removedRowHeight[i]);
            }
            return true;
        }

        public static void RefreshTableBackgroundBySkin(this ITable table)
        {
            table.TableCells.ForEach(x =>
            {
                x.ForEach(y =>
                {
                    // Cells whose background was set explicitly keep it; the rest take the skin's
                    // fill for their 1-based Row, so Row must be current for the fill to follow
                    // the rows' order.
                    if (!y.CustomBackgroundSetted)
                        y.Background = table.Skin.GetFillBrushFromRow(y.Row);
                });
            });
        }

        /// <summary>
        /// Refuses a column gap when the drag would change nothing, or when the target column is
        /// covered by a horizontal merge in any row, since the column to its left is then in the
        /// same span. The gap after the last column passes once the first test does.
        /// </summary>
        public static bool CanChangeColumnToIndex(this ITableData table, int toIndex, List<int> dragedList)
        {
            if (!CanChangeToIndex(toIndex, dragedList))
                return false;
            if (toIndex >= table.ColumnCount)
                return true;
            for (int i = 0; i < table.RowCount; i++)
            {
                if (table.TableCells[i][toIndex].HorizonMerged) return false;
            }
            return true;
        }

        /// <summary>
        /// Rows follow the same rule: a target row holding any vertically covered cell sits inside
        /// a vertical span.
        /// </summary>
        public static bool CanChangeRowToIndex(this ITableData table, int toIndex, List<int> dragedList)
        {
            if (!CanChangeToIndex(toIndex, dragedList))
                return false;
            if (toIndex >= table.RowCount)
                return true;
            return !table.TableCells[toIndex].Any(x => x.VerticalMerged);
        }

        private static bool CanChangeToIndex(int toIndex, List<int> dragedList)
        {
            // dragedList must not be empty, because Min throws on an empty list. Min and max tell
            // whether the dragged indexes are contiguous: a contiguous block dropped into any gap
            // from its first index to just after its last, e.g. gaps 2, 3 or 4 for indexes 2 and
            // 3, would leave the order unchanged and is refused.
            var min = dragedList.Min();
            var max = dragedList.Max();
            var selfIsConsistency = max - min + 1 == dragedList.Count;
            //自己组成了一个紧密的组合，然后往自己身上拖，这样是不允许的
            if (selfIsConsistency && (toIndex >= min && toIndex <= max + 1))
            {
                return false;
            }
            //自己不是一个紧密的组合
            if (!selfIsConsistency && dragedList.Contains(toIndex) && dragedList.Contains(toIndex - 1))
            {
                // A scattered selection is refused when the gap lies between two dragged indexes,
                // e.g. gap 2 for indexes 1, 2 and 5.
                return false;
            }
            return true;
        }
    }
}
