/*
 * Static extension methods that drive an editable table: selecting cells by Ctrl-click, drag area
 * or whole rows and columns, hit-testing points, sorting rows, resizing, inserting and deleting
 * rows and columns, merging cells, converting skin save data and joining rich-text save data. The
 * selection state they share is the table's SelectedCells list, plus SelectedIndexRect, which
 * serves as the anchor for Shift selection of rows and columns. Selection changes end by
 * refreshing the decorator state, and multi-cell selections also call InnerSelect so menus update.
 * Cell Row and Column values are 1-based, while TableCells, RowHeights and ColumnWidths are
 * indexed from 0, which explains the many ±1 adjustments.
 */
#nullable enable
using Sytazo.Documents;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Remark;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 表格元素的扩展方法
    /// </summary>
    public static class TableExtension
    {
        /// <summary>
        /// 在Ctrl选中下选中单元格
        /// </summary>
        /// <param name="table">表格元素</param>
        /// <param name="cell">单元格</param>
        public static void SelectCellsWithCtrol(this ITableElement table, TableCell cell)
        {
            // Ctrl-click toggles the cell's membership in the selection.
            if (table.SelectedCells.Contains(cell))
            {
                table.SelectedCells.Remove(cell);
                // The removed cell's cover is hidden here because the loop below only touches
                // cells that are still selected.
                cell.SetSelectedCoverVisibility(Visibility.Collapsed);
            }
            else
            {
                table.SelectedCells.Add(cell);
            }

            // Every remaining cell shows its cover and the single-cell focus rectangle is hidden,
            // since a Ctrl selection is drawn with covers.
            table.SelectedCells.ForEach(x => x.SetSelectedCoverVisibility(Visibility.Visible));
            table.ShowFocusRectangle(false);
            // The decorator state is recomputed from the updated selection before the menu refresh
            // below.
            table.SetDecoratorItemStateBySelectedCells(table.SelectedCells);
            // 由于单元格的选中不会触发SelectionManager.ReplaceSelection(), 这里需要手动调用来刷新菜单
            table.ToElement().InnerSelect(table, new ITableElement[] { table });
        }

        /// <summary>
        /// Returns a new MenuOperation wrapping the table on each call.
        /// </summary>
        internal static IMenuOperator GetMenuOperator(this ITableElement table)
        {
            return new MenuOperation(table);
        }

        /// <summary>
        /// 通过鼠标拖拽选中文本框
        /// </summary>
        /// <param name="table"></param>
        /// <param name="toRow"></param>
        /// <param name="toColumn"></param>
        public static void SelectCellsByArea(this ITableElement table, int toRow, int toColumn)
        {
            // The first selected cell is the drag anchor, so at least one cell must already be
            // selected; First() throws on an empty list.
            TableCell firstSelectedCell = table.SelectedCells.First();
            firstSelectedCell.GetFocus();
            // Clearing empties the list, and the anchor is re-added first so it stays at index 0
            // as the anchor for the next drag move.
            ClearSelectedCellsStatus(table);
            table.SelectedCells.Add(firstSelectedCell);
            // The anchor's 1-based row and column become one corner and the target cell the other.
            table.SelectCellsByArea(firstSelectedCell.Row, firstSelectedCell.Column, toRow, toColumn);
        }

        /// <summary>
        /// Builds a new configure object on each call, passing the same table for both constructor
        /// arguments.
        /// </summary>
        public static ITableConfigure GetTableConfigure(this TableElement table)
        {
            return new TableCommonConfigure(table, table);
        }
        
        /// <summary>
        /// 根据行选中
        /// </summary>
        /// <param name="rowIndex"></param>
        public static void SelectCellsByRow(this ITableElement table, int rowIndex) // 这个rowIndex是按单元格遍历的index!!!
        {
            // The returned list is treated as 0-based row indexes (the caller adds 1 before
            // selecting), widened by the helper for rows tied together by merged cells.
            List<int>? indexes = table.GetCombinedRowIndexList(rowIndex);
            // 按住shift左键时，由第一个选中的行选中到当前行
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // The Shift helper clears the current selection and returns the full row range
                // between the anchor and the clicked row.
                indexes = GetSelectedRowIndexWithShiftPressed(table, rowIndex, indexes);
            }
            // 按住ctrl左键时，在已有选中的基础上添加或取消选中对应行
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // 取消选中对应行
                if (IsCurrentRowIndexSelected(table, rowIndex))
                {
                    // 匹配两个有交集或者完全重合的List<int>
                    UnselectCellsByIndex(table, indexes, (l, s) => { return l.Contains(s.Row - 1); });

                    // Returning here keeps the deselected rows from being reselected by the area
                    // selection below.
                    return;
                }
            }
            // 直接点击选中行
            else
            {
                table.ClearSelectedCellsStatus();
            }

            // Selects whole rows from the smallest to the largest index across all columns; for
            // example, indexes {2,3} select rows 3 to 4, columns 1 to ColumnCount.
            table.SelectCellsByArea(indexes.Min() + 1, 1, indexes.Max() + 1, table.ColumnCount);
        }

        /// <summary>
        /// 根据列选中
        /// </summary>
        /// <param name="columnIndex"></param>
        public static void SelectCellsByColumn(this ITableElement table, int columnIndex) // 这个columnIndex是按单元格遍历的index!!!
        {
            // Column counterpart of the row list above: 0-based column indexes widened for merged
            // cells.
            List<int>? indexes = table.GetCombinedColumnIndexList(columnIndex);
            // 按住shift左键时，由第一个选中的列选中到当前列
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                indexes = GetSelectedColumnIndexWithShiftPressed(table, columnIndex, indexes);
            }
            // 按住ctrl左键时，在已有选中的基础上添加或取消选中对应列
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // 取消选中对应列
                if (IsCurrentColumnIndexSelected(table, columnIndex))
                {
                    // 匹配在区间内的List<int>
                    UnselectCellsByIndex(table, indexes, (l, s) => { return l.Contains(s.Column - 1); });

                    return;
                }
            }
            // 直接点击选中列
            else if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                table.ClearSelectedCellsStatus();
            }

            // Selects whole columns from the smallest to the largest index across every row; for
            // example, indexes {0} select column 1 in rows 1 to RowCount.
            table.SelectCellsByArea(1, indexes.Min() + 1, table.RowCount, indexes.Max() + 1);
        }

        /// <summary>
        /// 判断点击的列是否已选中
        /// </summary>
        /// <param name="table"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        private static bool IsCurrentColumnIndexSelected(ITable table, int columnIndex)
        {
            // Collects selected cells whose column span covers the 0-based columnIndex, either
            // starting in it or starting to its left and reaching past it. For example, a cell
            // with Column 2 and ColumnSpan 3 covers indexes 1 to 3, so it matches columnIndex 2.
            List<TableCell> currentSelectedCells = new List<TableCell>();
            foreach (TableCell cell in table.SelectedCells)
            {
                // 使用同列的cell收集器进行计数（列范围内的一个一个收集）
                if (cell.Column - 1 == columnIndex)
                {
                    currentSelectedCells.Add(cell);
                }
                else if (cell.Column - 1 < columnIndex && cell.Column + cell.ColumnSpan - 1 > columnIndex)
                {
                    currentSelectedCells.Add(cell);
                }
            }

            // 直接判断是否与选中的数量一致
            return currentSelectedCells.Count == table.RowCount;
        }

        /// <summary>
        /// 判断点击的行是否已选中
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private static bool IsCurrentRowIndexSelected(ITable table, int rowIndex)
        {
            // Same test as the column version, applied to row spans; the row counts as selected
            // only when the number of covering cells equals ColumnCount.
            List<TableCell> currentSelectedCells = new List<TableCell>();
            foreach (TableCell cell in table.SelectedCells)
            {
                // 使用同行的cell收集器进行计数（行范围内的一个一个收集）
                if (cell.Row - 1 == rowIndex)
                {
                    currentSelectedCells.Add(cell);
                }
                else if (cell.Row - 1 < rowIndex && cell.Row + cell.RowSpan - 1 > rowIndex)
                {
                    currentSelectedCells.Add(cell);
                }
            }

            // 直接判断是否与选中的数量一致
            return currentSelectedCells.Count == table.ColumnCount;
        }

        /// <summary>
        /// The predicate chooses which selected cells to drop; both callers test whether the cell's
        /// 0-based start row or column is in the index list.
        /// </summary>
        private static void UnselectCellsByIndex(ITableElement table, List<int> indexes, Func<List<int>, TableCell, bool> func)
        {
            for (int i = 0; i < table.SelectedCells.Count; i++)
            {
                TableCell cell = table.SelectedCells[i];
                if (func.Invoke(indexes, cell))
                {
                    // The null-forgiving operator assumes every selected cell already has a cover.
                    cell.SelectedCover!.Visibility = Visibility.Collapsed;
                    cell.SingleSelected = false;

                    // After RemoveAt, the next cell shifts into slot i, so i is decremented to
                    // avoid skipping it.
                    table.SelectedCells.RemoveAt(i);
                    i--;
                }
            }

            // The decorator is refreshed once, after all removals.
            table.SetDecoratorItemStateBySelectedCells(table.SelectedCells);
        }

        /// <summary>
        /// 获取按住Shift左键时根据列选中时对应的单元格列index列表
        /// </summary>
        private static List<int> GetSelectedColumnIndexWithShiftPressed(ITableElement table, int columnIndex, List<int> columnIndexes)
        {
            // The existing selection is cleared, and the caller then reselects the whole returned
            // range.
            table.ClearSelectedCellsStatus();

            // A Left of 0 is taken to mean there is no anchor yet. The clicked columns become the
            // anchor as an IndexRect (left, top, right, bottom) with exclusive right and bottom
            // edges. For example, columns {1,2} give Left 2, Right 4, Top 1, Bottom RowCount+1.
            if (table.SelectedIndexRect.Left == 0)
            {
                // 用列index，该范围是[columnIndex, columnIndex + 1)
                table.SelectedIndexRect = new IndexRect(columnIndexes.Min() + 1, 1, columnIndexes.Max() + 2, table.RowCount + 1);
            }
            else
            {
                int min;
                int max;
                // When the click is at or left of the anchor's 0-based left edge, the range runs
                // from the click up to the anchor's exclusive right; otherwise it runs from the
                // anchor's left edge up to the click, which is already in the list. For example,
                // with anchor Left 3 and Right 4, a click on column 5 adds 2, 3 and 4, and a click
                // on column 0 adds 0, 1 and 2.
                if (columnIndex <= table.SelectedIndexRect.Left - 1)
                {
                    min = columnIndex;
                    max = table.SelectedIndexRect.Right - 1;
                }
                else
                {
                    min = table.SelectedIndexRect.Left - 1;
                    max = columnIndex;
                }

                // Each missing column contributes its merge-widened list, so merged cells can pull
                // in extra columns. This branch leaves SelectedIndexRect as it is.
                for (int i = min; i < max; i++)
                {
                    if (!columnIndexes.Contains(i))
                    {
                        columnIndexes.AddRange(table.GetCombinedColumnIndexList(i));
                    }
                }
            }

            // The widened lists can overlap, so duplicates are removed.
            return columnIndexes.Distinct().ToList();
        }

        /// <summary>
        /// 获取按住Shift左键时根据行选中时对应的单元格行index列表
        /// </summary>
        private static List<int> GetSelectedRowIndexWithShiftPressed(ITableElement table, int rowIndex, List<int> rowIndexes)
        {
            // Row version of the Shift helper above, with the axes swapped.
            table.ClearSelectedCellsStatus();

            // A Top of 0 means there is no anchor; the clicked rows become one spanning all
            // columns, with Right ColumnCount+1 and an exclusive Bottom.
            if (table.SelectedIndexRect.Top == 0)
            {
                table.SelectedIndexRect = new IndexRect(1, rowIndexes.Min() + 1, table.ColumnCount + 1, rowIndexes.Max() + 2);
            }
            else
            {
                int min;
                int max;
                // The range runs from the click to the anchor's bottom edge, or from the anchor's
                // top edge to the click, depending on which side of the anchor was clicked.
                if (rowIndex <= table.SelectedIndexRect.Top - 1)
                {
                    min = rowIndex;
                    max = table.SelectedIndexRect.Bottom - 1;
                }
                else
                {
                    min = table.SelectedIndexRect.Top - 1;
                    max = rowIndex;
                }

                for (int i = min; i < max; i++)
                {
                    if (!rowIndexes.Contains(i))
                    {
                        rowIndexes.AddRange(table.GetCombinedRowIndexList(i));
                    }
                }
            }

            return rowIndexes.Distinct().ToList();
        }

        /// <summary>
        /// 清空单元格选中状态
        /// </summary>
        public static void ClearSelectedCellsStatus(this ITableElement table)
        {
            // For each selected cell, hides its cover, clears its single-selection flag and leaves
            // edit mode, then empties the list.
            table.SelectedCells.ForEach(x => {
                x.SetSelectedCoverVisibility(Visibility.Collapsed);
                x.SingleSelected = false;
                if (x.CellEditor.IsEditable)
                {
                    x.CellEditor.IsEditable = false;
                }
            });
            table.SelectedCells.Clear();
        }

        /// <summary>
        /// 由起始单元格和结束单元格选中范围内所有单元格
        /// </summary>
        public static void SelectCellsByArea(this ITableElement table, int fromR, int fromC, int toR, int toC)
        {
            // 获取起始单元格索引，索引从0开始
            int minRow = Math.Min(fromR, toR);
            // The corners are 1-based and may come in either order, because the minimum and the
            // absolute difference define the rectangle.
            int minColumn = Math.Min(fromC, toC);
            for (int r = 0; r <= Math.Abs(fromR - toR); r++)
            {
                for (int c = 0; c <= Math.Abs(fromC - toC); c++)
                {
                    // Converts to 0-based indexes. For example, fromR 4 and toR 2 give minRow 2
                    // and r from 0 to 2, which visits TableCells[1] to TableCells[3].
                    var cell = table.TableCells[r + minRow - 1][c + minColumn - 1];

                    // Cells hidden under a merge are not in the visual tree, so the else branch
                    // substitutes the cell that owns the merge.
                    if (table.IsCellExistAtVisualTree(cell))
                    {
                        if (!table.SelectedCells.Contains(cell))
                        {
                            table.SelectedCells.Add(cell);
                        }
                    }
                    else
                    {
                        // 起始单元格在合并单元格中时，需要获取真实第一个单元格
                        if (cell.HorizonMerged)
                        {
                            // The horizontal owner is resolved first and then its vertical owner,
                            // so a cell covered in both directions resolves to the top-left owning
                            // cell.
                            cell = table.FindHorizonMergeStartCell(cell.Row, cell.Column);
                        }

                        if (cell.VerticalMerged)
                        {
                            cell = table.FindVerticalMergeStartCell(cell.Row, cell.Column);
                        }

                        // Several covered cells map to the same owner, and the Contains check
                        // keeps that owner from being added more than once.
                        if (!table.SelectedCells.Contains(cell))
                        {
                            table.SelectedCells.Add(cell);
                        }
                    }
                }
            }

            table.SetDecoratorItemStateBySelectedCells(table.SelectedCells);

            if (!table.IsSelfInteractionEnabled)
            {
                table.IsSelfInteractionEnabled = true;
            }

            // A single selected cell is shown with the focus rectangle; two or more are shown with
            // covers and a manual menu refresh.
            if (table.SelectedCells.Count < 2)
            {
                table.ShowFocusRectangle(true);
            }
            else
            {
                table.SelectedCells.ForEach(x => x.SetSelectedCoverVisibility(Visibility.Visible));
                table.ShowFocusRectangle(false);

                // 由于单元格的选中不会触发SelectionManager.ReplaceSelection(), 这里需要手动调用来刷新菜单
                table.ToElement().InnerSelect(table, new ITableElement[] { table });
            }
        }

        /// <summary>
        /// 根据点击位置计算对应的单元格行列数
        /// </summary>
        /// <param name="table"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static (int rows, int columns) GetPositionFromPoint(this ITableElement table, Point point)
        {
            // Walks rows and columns together, subtracting each width or height while the
            // remaining coordinate is positive; the number of steps is the 1-based row or column.
            // For example, with widths [50,50,50] and X = 70, X goes 70, 20, -30, so the column is
            // 2; X = 50 leaves 0 and stays in column 1. Points past the last edge give the last
            // row or column.
            double X = point.X;
            double Y = point.Y;

            int r = 0;
            int c = 0;
            for (int i = 0; i < Math.Max(table.RowCount, table.ColumnCount); i++)
            {
                if (X > 0 && i < table.ColumnCount)
                {
                    c++;
                    X -= table.ColumnWidths[i];
                }
                if (Y > 0 && i < table.RowCount)
                {
                    r++;
                    Y -= table.RowHeights[i];
                }
            }
            // Non-positive coordinates never step, so the result is clamped to at least row 1 and
            // column 1; note that the tuple is (row, column).
            return (Math.Max(r,1), Math.Max(c,1));
        }

        /// <summary>
        /// 根据指定列排序
        /// </summary>
        /// <param name="table"></param>
        /// <param name="column"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        public static List<List<TableCell>> OrderListAtColumn(this ITableElement table, int column, bool desc)
        {
            // The first row is treated as a header and always stays first.
            var list = new List<List<TableCell>>()
            {
                table.TableCells[0], //第一行
            };
            // Takes every row after the first and picks its cell in the 1-based column, which
            // becomes the sort key.
            var order = table.TableCells.Where(c => c.First().Row > 1).Select(c => c[column - 1]).ToList();
            if (!desc)
            {
                // Rows are compared by a SortingString built from the cell text.
                order = order.OrderBy(x => new SortingString(x.CellEditor.Text)).ToList();
            }
            else
            {
                order = order.OrderByDescending(x => new SortingString(x.CellEditor.Text)).ToList();
            }

            // Each sorted cell is mapped back to its whole row by Row - 1. This builds a new list
            // of rows and does not reorder TableCells itself.
            list.AddRange(order.Select(cell => table.TableCells[cell.Row - 1]));
            return list;
        }

        /// <summary>
        /// Joins two rich-text save infos. When either has no runs, the other is returned as is;
        /// otherwise src is changed in place and returned.
        /// </summary>
        public static RichTextSaveInfo Add(this RichTextSaveInfo src, RichTextSaveInfo saveInfo)
        {
            if (IsTextEmpty(saveInfo))
            {
                return src;
            }

            if (IsTextEmpty(src))
            {
                return saveInfo;
            }

            // The line break is added to the plain text and also as a run cloned from the last run
            // of src's last paragraph, or from its default run when it has none, so the break
            // keeps src's formatting.
            src.Text += Environment.NewLine;
            // Last() has a paragraph to return here, because IsTextEmpty returned false, so at
            // least one paragraph holds a run.
            var paras = src.Paragraphs.Last();
            var run = Clone(paras.TextRuns.Count > 0 ? paras.TextRuns.Last() : paras.DefaultRunProperty);
            paras.TextRuns.Add(run);
            src.Text += saveInfo.Text;
            // saveInfo's paragraphs are appended after the break paragraph.
            src.Paragraphs.AddRange(saveInfo.Paragraphs);

            return src;
        }

        private static bool IsTextEmpty(this RichTextSaveInfo saveInfo)
        {
            // Emptiness means no paragraph contains any run, whatever the Text string holds.
            return !saveInfo.Paragraphs.SelectMany(x => x.TextRuns).Any();
        }

        private static RunSaveInfo Clone(RunSaveInfo text)
        {
            // Copies the formatting properties but sets the text to a line break; TextEffects is
            // copied into a new list.
            return new RunSaveInfo
            {
                FontSize = text.FontSize,
                FontFamily = text.FontFamily,
                Text = Environment.NewLine,
                Foreground = text.Foreground,
                Background = text.Background,
                TextEffects = text.TextEffects.ToList(),
                Opacity = text.Opacity,
                FontVariants = text.FontVariants,
                FontStyle = text.FontStyle,
                FontWeight = text.FontWeight,
                Decoration = text.Decoration,
            };
        }

        public static TableSkin ToTableSkin(this TableSkinSaveInfo saveInfo)
        {
            // Both fills start transparent and are replaced below by the first two row skins, if
            // they exist.
            TableSkin skin = new TableSkin
            {
                TableSkinType = saveInfo.TableSkinType,
                HeaderFill = saveInfo.HeaderFill,
                HeaderFontSize = saveInfo.HeaderFontSize,
                HeaderForeground = saveInfo.HeaderForeground,
                StrokeThickness = saveInfo.StrokeThickness,
                Stroke = saveInfo.Stroke,
                Fill1 = Brushes.Transparent,
                Fill2 = Brushes.Transparent,
            };

            // A transparent stroke always yields a Solid border and ignores any dash data. A null
            // stroke falls through to the dash check.
            if (skin.Stroke?.Equals(Brushes.Transparent) == true)
            {
                skin.BorderType = DashStyleType.Solid;
            }
            else if (saveInfo.Dash != null)
            {
                // The saved dash array is compared with the known dash collections; if none
                // matches, BorderType keeps the TableSkin default while DashArray is still set.
                skin.DashArray = new DoubleCollection(saveInfo.Dash);
                if (skin.DashArray.SequenceEqual(DashCollection.Normal))
                {
                    skin.BorderType = DashStyleType.Dash;
                }
                else if (skin.DashArray.SequenceEqual(DashCollection.Dash))
                {
                    skin.BorderType = DashStyleType.Stitche;
                }
                else if (skin.DashArray.SequenceEqual(DashCollection.DotDash))
                {
                    skin.BorderType = DashStyleType.DotDash;
                }
                else if (skin.DashArray.SequenceEqual(DashCollection.LongDash))
                {
                    skin.BorderType = DashStyleType.LongDash;
                }
            }

            if (saveInfo.RowSkins != null && saveInfo.RowSkins.Count > 0)
            {
                skin.Fill1 = saveInfo.RowSkins[0].Fill;

                if (saveInfo.RowSkins.Count > 1)
                {
                    skin.Fill2 = saveInfo.RowSkins[1].Fill;
                }
            }

            return skin;
        }
        
        public static void UpdateTableLayoutWhenSizeChanged(this ITableElement table, Size oldValue, Size newValue)
        {
            // The size change is spread evenly over rows and columns. For example, widening from
            // 300 to 360 with 3 columns adds 20 to each column width.
            var offsetX = (newValue.Width - oldValue.Width) / table.ColumnCount;
            var offsetY = (newValue.Height - oldValue.Height) / table.RowCount;
            // The order matters: new sizes are computed first, then cells, border and decorator
            // are laid out from them.
            table.SetTableRowAndColumnDataFromOffset(offsetX, offsetY);
            table.ArrangeTableCells();
            table.UpdateTableBorder();
            table.RefreshDecoratorLayout();
        }

        /// <summary>
        /// The outer size is taken from the rows and columns before each cell's layout is updated.
        /// </summary>
        public static void ArrangeTableCells(this ITableElement table)
        {
            // 更新外边框
            table.SetSizeFromRowAndColumn();

            // 更新cell大小
            table.TableCells.ForEach(x => x.ForEach(y => table.UpdateCellLayout(y, false)));
        }

        /// <summary>
        /// 根据两个方向上的偏移量计算新的行高列宽数据
        /// </summary>
        public static void SetTableRowAndColumnDataFromOffset(this ITableElement table, double offsetX, double offsetY)
        {
            // 计算新的列宽
            for (int i = 0; i < table.ColumnCount; i++)
            {
                // Each column grows by offsetX but not below its minimum content width plus
                // horizontal padding, and never below 0.
                var width = table.ColumnWidths[i] + offsetX;
                var minWidth = table.GetColumnMinWidth(i + 1) + table.CellHPadding;
                table.ColumnWidths[i] = Math.Max(0d, Math.Max(width, minWidth));
            }

            // 计算新的行高
            for (int r = 0; r < table.RowCount; r++)
            {
                // Each row grows by offsetY but not below the content height of any unmerged
                // single-row cell in it, plus vertical padding.
                var height = table.RowHeights[r] + offsetY;

                for (int c = 0; c < table.ColumnCount; c++)
                {
                    var cell = table.TableCells[r][c];
                    // Merged or multi-row cells are skipped because their content is spread over
                    // several rows, which GetRowHeightsByMergedCell handles below.
                    if (cell.VerticalMerged || cell.HorizonMerged || cell.RowSpan > 1)
                    {
                        continue;
                    }

                    // Content height is measured at the editor's current width.
                    var minHeight = cell.CellEditor.CalcDocumentHeightWithExactWidth(cell.CellEditor.Width);
                    height = Math.Max(height, minHeight + table.CellVPadding);
                }

                table.RowHeights[r] = Math.Max(height, 0d);
            }

            int count = 0;
            // The pre-increment keys the dictionary by 1-based row number, starting at 1, and the
            // result replaces RowHeights.
            var rowHeights = table.GetRowHeightsByMergedCell(table.RowHeights.ToDictionary(k => (++count), v => v));
            table.RowHeights = rowHeights;
        }

        public static IOperation InsertRow(this ITableElement table, CellPosition position)
        {
            int insertRow, selectedRow;
            double height;
            if (position == CellPosition.Top)
            {
                // Inserting above goes at the first selected row, or at row 1 with no selection,
                // and copies that row's height.
                insertRow = table.SelectedCells.Count == 0 ? 1 : table.SelectedCells.Min(x => x.Row);
                selectedRow = insertRow;
                height = table.RowHeights[selectedRow - 1];
            }
            else
            {
                if (table.SelectedCells.Count == 0)
                {
                    insertRow = table.RowCount + 1;
                }
                else
                {
                    // Inserting below goes just under the lowest reach of the selection. For
                    // example, a cell with Row 2 and RowSpan 2 gives insertRow 4, with the height
                    // copied from row 3.
                    insertRow = table.SelectedCells.Max(x => x.Row + x.RowSpan);
                }

                selectedRow = insertRow - 1;
                height = table.RowHeights[selectedRow - 1];
            }

            return table.InsertRowWithOperation(insertRow, height, position);
        }

        public static IOperation InsertRowWithOperation(this ITableElement table, int insertRow, double height, CellPosition position)
        {
            // The insert is applied immediately, and the returned operation records the row and
            // height.
            table.TableConfigure.WiresOperation.InsertRow(insertRow, height, position);
            return new InsertRowOperation(table, insertRow, height);
        }

        public static IOperation InsertColumn(this ITableElement table, CellPosition position)
        {
            int insertColumn, selectedColumn;
            double width;
            if (position == CellPosition.Left)
            {
                // Column version of InsertRow: left of the first selected column, or right of the
                // rightmost reach of the selection, copying the adjacent column's width.
                insertColumn = table.SelectedCells.Count == 0 ? 1 : table.SelectedCells.Min(x => x.Column);
                selectedColumn = insertColumn;
                width = table.ColumnWidths[selectedColumn - 1];
            }
            else
            {
                if (table.SelectedCells.Count == 0)
                {
                    insertColumn = table.ColumnCount + 1;
                }
                else
                {
                    insertColumn = table.SelectedCells.Max(x => x.Column + x.ColumnSpan);
                }

                selectedColumn = insertColumn - 1;
                width = table.ColumnWidths[selectedColumn - 1];
            }

            return table.InsertColumnWithOperation(insertColumn, width, position);
        }

        public static IOperation InsertColumnWithOperation(this ITableElement table, int insertColumn, double width, CellPosition position)
        {
            (List<double> rowHeights, List<double> columnWidths) preData = (table.RowHeights.ToList(), table.ColumnWidths.ToList());
            List<List<CellInfo>> cellInfos = new List<List<CellInfo>>();
            table.TableCells.ForEach(row => cellInfos.Add(row.Select(y => new CellInfo(y.RowSpan, y.ColumnSpan, y.HorizonMerged, y.VerticalMerged, y.Background)).ToList()));

            table.TableConfigure.WiresOperation.InsertColumn(insertColumn, width, position);
            return new InsertColumnOperation(table, insertColumn, cellInfos, preData);
        }

        public static IOperation DeleteRow(this ITableElement table)
        {
            if (table.SelectedCells.Count < 1)
            {
                return null;
            }

            // Collects every 1-based row covered by the selection, including spans, in selection
            // order. For example, cells (Row 2, RowSpan 2) and (Row 3) give {2,3}.
            List<int> indexes = new List<int>();
            foreach (TableCell cell in table.SelectedCells)
            {
                for (int i = 0; i < cell.RowSpan; i++)
                {
                    if (!indexes.Contains(cell.Row + i))
                    {
                        indexes.Add(cell.Row + i);
                    }
                }
            }

            // Deleting every row removes the whole table instead, and no operation is returned.
            if (indexes.Count == table.RowCount)
            {
                table.RemoveSelfSmartly();
                return null;
            }

            // 首先保存整行吧
            var op = new DeleteRowOperation(table, indexes);

            // 再删除吧
            table.TableConfigure.WiresOperation.DeleteRow(indexes);

            return op;
        }

        public static IOperation DeleteColumn(this ITableElement table)
        {
            if (table.SelectedCells.Count < 1)
            {
                return null;
            }

            // Column version of DeleteRow: covered columns are collected, and selecting all of
            // them removes the whole table.
            List<int> indexes = new List<int>();
            foreach (TableCell cell in table.SelectedCells)
            {
                for (int i = 0; i < cell.ColumnSpan; i++)
                {
                    if (!indexes.Contains(cell.Column + i))
                    {
                        indexes.Add(cell.Column + i);
                    }
                }
            }

            if (indexes.Count == table.ColumnCount)
            {
                table.RemoveSelfSmartly();
                return null;
            }

            // 首先保存整列吧
            var op = new DeleteColumnOperation(table, indexes);

            // 再删除吧
            table.TableConfigure.WiresOperation.DeleteColumn(indexes);

            return op;
        }

        public static void RemoveSelfSmartly(this ITableElement table)
        {
            // A table that is not on a slide is left alone.
            var element = table.ToElement();
            var target = Slide.GetSlide(element);
            if (target == null) return;
            var provider = table.GetUndoRedo();
            target.Remove(element);
            // The element is removed even without an undo provider; the removal is only recorded
            // when a provider exists.
            if (provider == null) return;
            provider.Insert(new RemoveElementsOperation(target, element));
        }

        public static void CopyTextEditorPropertyFromSourceCell(this TableCell cell, TableCell source)
        {
            // After the editor properties are copied, the cell's own vertical alignment is synced
            // to the editor's new alignment.
            var property = source.CellEditor.GetTextEditorProperty();
            cell.CellEditor.SetTextEditorProperty(property);
            cell.SetVerticalAlignment(cell.CellEditor.TextVerticalAlignment);
        }

        /// <summary>
        /// 转换至Element元素
        /// </summary>
        /// <param name="table">表格元素</param>
        /// <returns>Element元素</returns>
        public static Element ToElement(this ITableElement table)
        {
            // Throws InvalidOperationException when the table is not an Element.
            var element = table as Element;
            if (!(table is Element))
            {
                throw new InvalidOperationException("无法转换为Element");
            }

            return element;
        }

        public static FrameworkElement ToFrameworkElement(this ITableElement table)
        {
            // Throws InvalidOperationException when the table is not a FrameworkElement.
            var uiElement = table as FrameworkElement;
            if (!(table is FrameworkElement))
            {
                throw new InvalidOperationException("无法转换为FrameworkElement");
            }

            return uiElement;
        }

        public static IndexRect GetCellsIndexBound(this List<TableCell> cells)
        {
            // Computes a 1-based bound with inclusive left and top and exclusive right and bottom.
            // For example, cells (R1,C1) and (R2,C2, ColumnSpan 2) give IndexRect(1,1,4,3). An
            // empty list returns the int.MaxValue and int.MinValue starting values.
            int minC = int.MaxValue;
            int minR = int.MaxValue;
            int maxC = int.MinValue;
            int maxR = int.MinValue;

            foreach (var cell in cells)
            {
                if (minC > cell.Column)
                {
                    minC = cell.Column;
                }

                if (minR > cell.Row)
                {
                    minR = cell.Row;
                }

                if (maxC < cell.Column + cell.ColumnSpan)
                {
                    maxC = cell.Column + cell.ColumnSpan;
                }

                if (maxR < cell.Row + cell.RowSpan)
                {
                    maxR = cell.Row + cell.RowSpan;
                }
            }

            return new IndexRect(minC, minR, maxC, maxR);
        }

        public static void SetTableSkinByType(this TableElement table, TableSkinType type)
        {
            // The factory builds a new skin on every call, so tables never share one.
            var skin = TableSkinFactory.GeTableSkinFromType(type);
            // The requested type is stamped on the skin before it is assigned to the table.
            skin.TableSkinType = type;
            table.Skin = skin;
        }

        public static void RemoveRemarks(this ITableElement table)
        {
            // Applies to every cell; cells without a remark controller are skipped.
            table.TableCells.ForEach(x => x.ForEach(y => y.RemarkController?.Remove()));
        }

        public static void AddRemarks(this ITableElement table)
        {
            table.TableCells.ForEach(x => x.ForEach(y => y.RemarkController?.Add()));
        }

        public static void MergeCellWithUndoRedo(this ITableElement table, IEnumerable<TableCell> cells)
        {
            if (cells == null)
            {
                throw new ArgumentNullException(nameof(cells));
            }

            var cellList = cells.ToList();
            // The operation is created before the merge so it can see the cells as they were.
            var op = new MergeOperation(table, cellList);
            table.TableConfigure.MergeOperation.MergeCells(cellList);
            List<IOperation> ops = new List<IOperation>{op};
            var bound = GetCellsIndexBound(cellList);
            // The top-left cell of the bound receives the merge and any moved remarks.
            var startCell = table.TableCells[bound.Top - 1][bound.Left - 1];
            // Scans every position inside the bound, using the exclusive bottom and right edges,
            // and moves each other cell's remark onto the start cell.
            for (int r = bound.Top - 1; r < bound.Bottom - 1; r++)
            {
                for (int c = bound.Left - 1; c < bound.Right - 1; c++)
                {
                    var srcCell = table.TableCells[r][c];
                    if (!object.Equals(startCell, srcCell) && srcCell.HasRemark)
                    {
                        var remarkOps = table.InsertRemarkFromSrcToDst(srcCell, startCell);
                        ops.AddRange(remarkOps);
                    }
                }
            }

            // The merge and all remark moves are recorded as one transaction.
            table.InsertMutilOperationsAsOne(ops);
        }

        private static List<IOperation> InsertRemarkFromSrcToDst(this ITableElement table, TableCell src, TableCell dst)
        {
            List<IOperation> ops = new List<IOperation>();
            if (object.Equals(src, dst) || !src.HasRemark)
            {
                return ops;
            }

            // The remark's save data is read before deleting it from the source, then recreated on
            // the destination; both steps are returned as operations.
            var saveInfo = src.GetRemarkSaveInfo();
            var deleteOp = src.RemarkController.DeleteWithIOperation();
            var insertOp = dst.SetRemarkFromSaveInfoWithOperation(saveInfo);
            ops.Add(deleteOp);
            ops.Add(insertOp);
            return ops;
        }

        private static void InsertMutilOperationsAsOne(this ITableElement table, IEnumerable<IOperation> operations)
        {
            // Without an undo provider the transaction is null, so nothing is recorded, though the
            // changes were already applied. The using statement disposes the transaction after
            // commit.
            using var transaction = table.GetUndoRedo()?.BeginTransaction();
            foreach (var op in operations)
            {
                transaction?.Insert(op);
            }

            transaction?.Commit();
        }
        
        public static List<int> GetCurrentSelectedIndexList(this ITable table, Func<TableCell, int> getIndex, Func<ITable, int> getCount, bool isRowCount)
        {
            // Counts, for each row or column index, how many selected positions fall on it, and
            // returns the indexes whose count equals getCount(table).
            Dictionary<int, int> indexCounts = new Dictionary<int, int>();
            foreach (TableCell cell in table.SelectedCells)
            {
                int index = getIndex(cell);
                if (cell.RowSpan <= 1 && cell.ColumnSpan <= 1)
                {
                    if (indexCounts.Keys.Contains(index))
                    {
                        indexCounts[index]++;
                    }
                    else
                    {
                        indexCounts[index] = 1;
                    }
                }
                else
                {
                    // A spanning cell adds one count per covered position along the chosen axis.
                    // For example, with isRowCount true, a cell at Row 2 with RowSpan 2 and
                    // ColumnSpan 3 adds 3 to rows 2 and 3, which matches a 3-column table.
                    for (int row = 0; row < cell.RowSpan; row++)
                    {
                        for (int column = 0; column < cell.ColumnSpan; column++)
                        {
                            int act_index = isRowCount ? index + row : index + column;
                            if (indexCounts.Keys.Contains(act_index))
                            {
                                indexCounts[act_index]++;
                            }
                            else
                            {
                                indexCounts[act_index] = 1;
                            }
                        }
                    }
                }
            }

            return indexCounts.Where(x => x.Value == getCount(table)).Select(x => x.Key).ToList();
        }

        public static PaintTextEditor GetTextEditorByClickPosition(this ITableElement table, Point position)
        {
            foreach (List<TableCell> row in table.TableCells)
            {
                // Hit-tests cells in row-major order, skipping erasable cells and cells hidden by
                // merges. Margin gives the top-left position; the strict comparisons make edges
                // miss.
                foreach (var item in row.Where(x => !x.IsErasable && !x.HorizonMerged && !x.VerticalMerged))
                {
                    if (item.Margin.Left < position.X)
                    {
                        if (item.Margin.Left + item.CellWidth > position.X)
                        {
                            if (item.Margin.Top < position.Y)
                            {
                                if (item.Margin.Top + item.Height > position.Y)
                                {
                                    return item.CellEditor;
                                }
                            }
                        }
                    }
                }
            }
            // Returns null when no cell contains the point.
            return null;
        }

    }
}
