/*
 * Fits a table's columns and rows to the content of its cells. Each adjustment measures the text
 * editor document of every cell, keeps the largest value per column or per row (padding included),
 * and then grows the sizes to fit cells that span several columns or rows. It writes the resulting
 * list back to the owner and refreshes the table's size, cell layouts and border.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus;

namespace Sytazo.Paint.Table
{
    class TableAdaptation : IAdaptation
    {
        /// <summary>
        /// The table that is both measured and updated; this class keeps no other state.
        /// </summary>
        readonly ITableElement owner;

        public TableAdaptation(ITableElement owner)
        {
            this.owner = owner;
        }

        public void AdjustByColumnWidth()
        {
            // Keys are 1-based column numbers (j + 1), so the lookup by cell.Column below relies
            // on Column using the same numbering.
            var cWidthDict = new Dictionary<int, double>();

            for (var j = 0; j < owner.ColumnCount; j++)
            {
                cWidthDict.Add(j + 1, owner.CellHPadding);

                for (var i = 0; i < owner.RowCount; i++)
                {
                    var cell = owner.TableCells[i][j];
                    //添加跨列单元格的情况
                    if (!cell.VerticalMerged && !cell.HorizonMerged
                        && cell.ColumnSpan == 1)
                    {
                        var width = (cell.CellEditor as TextEditor).DocumentSize.Width + owner.CellHPadding;
                        // Width is the document width plus horizontal padding plus the remark
                        // width.
                        width += cell.GetRemarkWidth();

                        if (cWidthDict[cell.Column] < width)
                        {
                            cWidthDict[cell.Column] = width;
                        }
                    }
                }
            }

            // Cells that span several columns are skipped above and handled here, after the
            // single-column widths are known.
            cWidthDict = GetColumnWidthesByMergedCell(owner, cWidthDict);

            // The list takes the dictionary's enumeration order as column order.
            owner.ColumnWidths = cWidthDict.Values.ToList();

            RefreshTableLayout();
        }

        Dictionary<int, double> GetColumnWidthesByMergedCell(ITableElement element, Dictionary<int, double> widthes)
        {
            element.TableCells.ForEach(list =>
            {
                list.ForEach(c =>
                {
                    if (!c.VerticalMerged
                        && !c.HorizonMerged
                        && c.ColumnSpan > 1)
                    {
                        var cellWidth = (c.CellEditor as TextEditor).DocumentSize.Width + element.CellHPadding;
                        var mergeWidth = 0D;
                        // Sums the current widths of the columns the cell covers and, if they fall
                        // short, shares the shortfall evenly among them. For example, a cell 100
                        // wide over columns of 30 and 40 adds 15 to each, giving 45 and 55.
                        for (var i = c.Column; i < c.Column + c.ColumnSpan; i++)
                        {
                            if (widthes.ContainsKey(i))
                                mergeWidth += widthes[i];
                        }
                        if (mergeWidth < cellWidth)
                        {
                            var padding = (cellWidth - mergeWidth) / c.ColumnSpan;
                            for (var i = c.Column; i < c.Column + c.ColumnSpan; i++)
                                widthes[i] += padding;
                        }
                    }
                });
            });
            return widthes;
        }

        public void AdjustByRowHeight()
        {
            var rowHeightDict = new Dictionary<int, double>();

            for (var i = 0; i < owner.RowCount; i++)
            {
                rowHeightDict.Add(i + 1, owner.CellVPadding);

                for (var j = 0; j < owner.ColumnCount; j++)
                {
                    var cell = owner.TableCells[i][j];

                    //添加跨行单元格的情况
                    if(!cell.HorizonMerged && !cell.VerticalMerged
                    && cell.RowSpan == 1)
                    {
                        var height = (cell.CellEditor as TextEditor).DocumentSize.Height;
                        // A remark taller than the text decides the height; for example, text 20,
                        // remark 30 and padding 4 give 34.
                        height = System.Math.Max(height, cell.GetRemarkHeight());
                        height += owner.CellVPadding;
                        if (rowHeightDict[i + 1] < height)
                        {
                            rowHeightDict[i + 1] = height;
                        }
                    }
                }
            }

            // Row spans are resolved by the owner, using the same 1-based row keys.
            var rowHeights = owner.GetRowHeightsByMergedCell(rowHeightDict);

            // 以单元格里面的文本量为准，更新行高
            owner.RowHeights = rowHeights;
            
            RefreshTableLayout();
        }

        private void RefreshTableLayout()
        {
            // Runs after new widths or heights are assigned, so the overall size, each cell's
            // layout and the border follow them.
            owner.SetSizeFromRowAndColumn();

            owner.TableCells.ForEach(x =>
                x.ForEach(y => owner.UpdateCellLayout(y, false)));

            owner.UpdateTableBorder();
        }
    }
}
