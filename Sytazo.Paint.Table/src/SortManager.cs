/*
 * Holds a table's sort state and keeps the sort control and the row order in step. A click on the
 * control raises Sort, and SortCtrl_OnSort handles it; SortAuto cycles the state from a button
 * instead. Both push an undo SortOperation before calling Sort. Sort reorders TableCells, and
 * UpdateTableOrder then re-lays out every cell and records the (column, behaviour) pair. That pair
 * decides what ShowSortCtroller displays and what the next cycle starts from. SrcOrder holds row
 * ids captured before an ascending sort, and the Src case uses it to put rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Table;

/// <summary>
///     排序管理器
/// </summary>
public class SortManager
{
    /// <summary>
    /// Gap between the control's right edge and the cell's right edge; it is dropped when the cell
    /// is too narrow to hold both.
    /// </summary>
    private const double SortControllerSpace = 12;

    private readonly TableElement ownerTableElement;
    private readonly SortController sortController;
    /// <summary>
    /// Starts as (0, default). SetSortListLayout numbers columns from 1, so no column matches this
    /// pair before the first sort.
    /// </summary>
    private (int Column, SortBehaviour SortBehaviour) lastSortBehaviourInColumn;
    /// <summary>
    /// Ids of the first cell of each row, in the order the Src case restores; null until an
    /// ascending sort or the SrcOrder setter fills it.
    /// </summary>
    private List<string> srcCachedRowIds;

    /// <summary>
    ///     排序管理器
    /// </summary>
    /// <param name="owner">拥有该管理器的Table元素</param>
    /// <param name="sortCtrl">排序控件</param>
    public SortManager(TableElement owner, SortController sortCtrl)
    {
        ownerTableElement = owner;
        sortController = sortCtrl;

        // The subscription lasts as long as the manager, so every Sort event from this control
        // goes to SortCtrl_OnSort.
        sortController.Sort += SortCtrl_OnSort;
    }

    /// <summary>
    ///     展示排序控件在列中
    /// </summary>
    public void ShowSortCtroller(TableCell cell)
    {
        // A null cell or any non-header cell hides the control instead of moving it.
        if (cell == null || cell.Row != 1) // 只在首行展示
        {
            sortController.Visibility = System.Windows.Visibility.Collapsed;
            return;
        }

        // The control shows the remembered state only for the column sorted last; any other column
        // shows Src.
        sortController.SetSortUiFromType(lastSortBehaviourInColumn.Column == cell.Column ? lastSortBehaviourInColumn.SortBehaviour : SortBehaviour.Src);
        sortController.Visibility = System.Windows.Visibility.Visible;

        // Example: left 100, width 80, control width 16 gives 100+80-16-12 = 152; with width 20
        // the result 92 falls left of the cell, so the gap is dropped and the value is 104.
        var xToRight = cell.Margin.Left + cell.Width - sortController.Width - SortControllerSpace;
        if (xToRight < cell.Margin.Left)
        {
            xToRight = cell.Margin.Left + cell.Width - sortController.Width;
        }

        // Centres the control vertically: top 50, height 30, control height 16 gives 50+15-8 = 57.
        var yToCenter = cell.Margin.Top + cell.Height / 2 - sortController.Height / 2;
        sortController.Margin = new Thickness(xToRight, yToCenter, 0, 0);

        // Stored on the control so that SortCtrl_OnSort knows which column the next Sort event
        // refers to.
        sortController.Column = cell.Column;
    }

    /// <summary>
    ///     隐藏排序控件
    /// </summary>
    public void HideCtroller()
    {
        sortController.Visibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    ///     通过点击按钮进行排序
    /// </summary>
    /// <param name="column">排序的列</param>
    public void SortAuto(int column)
    {
        var behaviour = SortBehaviour.Src;
        // The cycle continues from the remembered state only on the same column; a new column
        // always starts from Src.
        if (column == lastSortBehaviourInColumn.Column)
        {
            var (_, preBevhaviour) = lastSortBehaviourInColumn;
            behaviour = preBevhaviour;
        }

        // Steps to the next of three underlying values and wraps from 2 back to 0.
        var nextBehaviour = (SortBehaviour)(((int)behaviour + 1) % 3);

        // The row order before the sort and the (before, after) pair go into the SortOperation; it
        // is recorded only when the undo provider is an UndoRedoProviderDecorator.
        var beforeSortCachedRowId = ownerTableElement.TableCells.Select(x => x.First().Id).ToList();
        (ownerTableElement.GetUndoRedo() as UndoRedoProviderDecorator)?.Insert(new SortOperation(ownerTableElement, column, beforeSortCachedRowId, (behaviour, nextBehaviour)));

        Sort(nextBehaviour, column);

        // The control is updated by hand because this path does not start from a control event.
        sortController.SetSortUiFromType(nextBehaviour);
    }

    /// <summary>
    ///     播放排序控件的动画
    /// </summary>
    public void PlaySortAnimation()
    {
        sortController.BeginOpacityAnimation();
    }

    /// <summary>
    ///     排序控件需要排序 ==> 开始排序
    /// </summary>
    private void SortCtrl_OnSort(object sender, SortEventArgs e)
    {
        // Sort clicks are ignored while the table is displaying, and no undo entry is recorded.
        if (ownerTableElement.IsDisplaying)
        {
            return;
        }

        // 记录操作
        var beforeEventBehavaiour = sortController.Column == lastSortBehaviourInColumn.Column ? lastSortBehaviourInColumn.SortBehaviour : SortBehaviour.Src;

        var beforeSortCachedRowId = ownerTableElement.TableCells.Select(x => x.First().Id).ToList();
        (ownerTableElement.GetUndoRedo() as UndoRedoProviderDecorator)?.Insert(new SortOperation(ownerTableElement, sortController.Column, beforeSortCachedRowId,
            (beforeEventBehavaiour, e.Behaviour)));

        // 排序
        Sort(e.Behaviour, sortController.Column);
    }

    /// <summary>
    ///     排序
    /// </summary>
    /// <param name="behaviour">排序类型</param>
    /// <param name="column">排序的列数</param>
    public void Sort(SortBehaviour behaviour, int column)
    {
        switch (behaviour)
        {
            case SortBehaviour.Asc:
                // Snapshots the current order before the ascending sort, so a later Src can return
                // to it.
                setCachedRowIds(ownerTableElement.TableCells);
                ownerTableElement.TableCells = ownerTableElement.OrderListAtColumn(column, false);
                break;
            case SortBehaviour.Desc:
                // Descending does not take a new snapshot; SrcOrder keeps whatever it held.
                ownerTableElement.TableCells = ownerTableElement.OrderListAtColumn(column, true);
                break;
            default:
                // Src rebuilds the order from SrcOrder, so SrcOrder must already be set.
                OrderCellsByOrderList(SrcOrder);
                break;
        }

        // Layout and the remembered pair are updated for every behaviour, Src included.
        UpdateTableOrder(ownerTableElement.TableCells, column, behaviour);
    }

    /// <summary>
    /// Places each row at the index of its id in orderList and throws if none of a row's cell ids
    /// appear in that list.
    /// </summary>
    public void OrderCellsByOrderList(List<string> orderList)
    {
        // 反映射为序列List
        var orderRows = new List<TableCell>[ownerTableElement.TableCells.Count];
        var firstRowIndex = -1;
        for (var i = 0; i < ownerTableElement.RowCount; i++)
        {
            var row = ownerTableElement.TableCells[i];
            var rowIndex = getRowIndex(orderList, row);
            if (rowIndex == -1)
            {
                throw new InvalidOperationException("当前行未被记录在原始列表中。");
            }

            if (i == 0)
            {
                firstRowIndex = rowIndex;
            }

            // Two rows that resolve to the same index overwrite each other, and any index left
            // unfilled stays null in the result.
            orderRows[rowIndex] = row;
        }

        var orderedList = orderRows.ToList();

        // 修复offset
        if (firstRowIndex != 0)
        {
            // Moves the row that was displayed first back to the top, for example [a,b,h,c]
            // becomes [h,a,b,c] when h was first. The new order is then cached as SrcOrder.
            var firstRow = orderedList[firstRowIndex];
            orderedList.RemoveAt(firstRowIndex);
            orderedList.Insert(0, firstRow);

            setCachedRowIds(orderedList);
        }

        // 设置为当前展示顺序
        ownerTableElement.TableCells = orderedList;
    }

    public void UpdateTableOrder(List<List<TableCell>> cells, int column, SortBehaviour behaviour)
    {
        SetSortListLayout(cells);
        lastSortBehaviourInColumn = (column, behaviour);
    }

    /// <summary>
    ///     获取行的原始位置
    /// </summary>
    /// <param name="srcOrder">原始顺序</param>
    /// <param name="row">当前的行</param>
    /// <returns>原始顺序中的位置</returns>
    private int getRowIndex(List<string> srcOrder, List<TableCell> row)
    {
        // A row matches through the first of its cells whose Id is in the list, not only through
        // its first cell.
        foreach (var cell in row)
        {
            if (srcOrder.Contains(cell.Id))
            {
                return srcOrder.IndexOf(cell.Id);
            }
        }

        return -1;
    }

    /// <summary>
    ///     存储当前行的原始顺序
    /// </summary>
    public List<string> SrcOrder
    {
        get => srcCachedRowIds;
        set => srcCachedRowIds = value;
    }

    /// <summary>
    ///     设置原始顺序
    /// </summary>
    private void setCachedRowIds(List<List<TableCell>> cells)
    {
        // A new list replaces the old one, so callers holding the previous SrcOrder list are
        // unaffected.
        SrcOrder = new List<string>();
        foreach (var row in cells)
        {
            SrcOrder.Add(row.First().Id);
        }
    }

    /// 移除ID
    public void RemoveSrcOrder(string id)
    {
        // Does nothing before the first snapshot exists.
        if (SrcOrder == null)
        {
            return;
        }

        if (SrcOrder.Contains(id))
        {
            SrcOrder.Remove(id);
        }
    }

    /// 插入ID
    public void InsertSrcOrder(int index, string id)
    {
        if (SrcOrder == null)
        {
            return;
        }

        // Ids already present are skipped; index must lie between 0 and Count or Insert throws.
        if (!SrcOrder.Contains(id))
        {
            SrcOrder.Insert(index, id);
        }
    }

    /// <summary>
    ///     设置行列顺序布局
    /// </summary>
    /// <param name="sortedList">排序后的列表</param>
    public void SetSortListLayout(List<List<TableCell>> sortedList)
    {
        // 0 第一行一定是Header行
        var offset = 0.0;
        // Holds the number of rows in sortedList, despite its name.
        var col = sortedList.Count;

        // Both lists are rebuilt from the cells below, in row and column order.
        ownerTableElement.RowHeights.Clear();
        ownerTableElement.ColumnWidths.Clear();

        for (var i = 0; i < col; i++)
        {
            for (var j = 0; j < sortedList[i].Count; j++)
            {
                var cell = sortedList[i][j];
                cell.Row = i + 1;
                cell.Column = j + 1;
                // Keeps the left position and stacks rows vertically by the running offset.
                cell.Margin = new Thickness(cell.Margin.Left, offset, 0, 0);
                if (!cell.CustomBackgroundSetted)
                {
                    cell.Background = ownerTableElement.Skin.GetFillBrushFromRow(cell.Row);
                }

                // Column widths come from the first row and row heights from each row's first
                // cell, so every row needs at least one cell before RowHeights[i] is read.
                if (i == 0)
                {
                    ownerTableElement.ColumnWidths.Add(cell.Width);
                }

                if (j == 0)
                {
                    ownerTableElement.RowHeights.Add(cell.Height);
                }
            }

            // Example: heights 30 and 40 put rows at y = 0, 30 and 70.
            offset += ownerTableElement.RowHeights[i];
        }
        
        // Borders and the focus rectangle are redrawn after the cells have moved.
        ownerTableElement.UpdateTableBorder();
        ownerTableElement.ShowFocusRectangle(true);
    }
}
