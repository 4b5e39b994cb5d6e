/*
 * Applies an action to every border line style held by a multi-cell border info, so a caller can
 * change stroke, thickness or dash on all of them in one pass. Nothing runs when HasBorder is
 * false. A uniform info passes its one shared line; otherwise each cell's info is visited and
 * passes either its shared line or its separate side lines.
 */
using System;

namespace Sytazo.Paint.Table.Extensions
{
    public static class TableCellsBorderStyleInfoExtension
    {
        /// <summary>
        /// 设置单元格边框样式
        /// </summary>
        /// <param name="tableCellsBorderStyleInfo"></param>
        /// <param name="action"></param>
        public static void SetTableCellBorderLine(this TableCellsBorderStyleInfo tableCellsBorderStyleInfo, Action<TableCellBorderLineStyle> action)
        {
            if (!tableCellsBorderStyleInfo.HasBorder)
            {
                return;
            }

            if (tableCellsBorderStyleInfo.IsNormal)
            {
                var info = tableCellsBorderStyleInfo.NormalTableCellBorderStyleInfo;
                if (info.IsNormal)
                {
                    // When the line is shared, the action runs once on that single object, not
                    // once per side.
                    action(info.NormalTableCellBorderLine);
                }
                else
                {
                    // Null entries from GetAllBorderLines are skipped, so the action only receives
                    // lines that exist.
                    foreach (var border in info.TableCellBorderStyle.GetAllBorderLines())
                    {
                        if (border != null)
                        {
                            action(border);
                        }
                    }
                }
            }
            else
            {
                // The same shared-or-per-side choice is repeated for each cell's info.
                foreach (var tableCellBorderStyle in tableCellsBorderStyleInfo.TableCellBorderStyleInfos.GetEnumerator())
                {
                    if (tableCellBorderStyle.IsNormal)
                    {
                        action(tableCellBorderStyle.NormalTableCellBorderLine);
                    }
                    else
                    {
                        foreach (var border in tableCellBorderStyle.TableCellBorderStyle.GetAllBorderLines())
                        {
                            if (border != null)
                            {
                                action(border);
                            }
                        }
                    }
                }
            }
        }
    }
}
