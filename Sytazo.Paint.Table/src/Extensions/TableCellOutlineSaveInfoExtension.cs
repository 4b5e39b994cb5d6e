/*
 * Converts a saved outline into a TableCellBorderLineStyle, copying stroke and thickness and
 * choosing a dash pattern from the saved line-type string and the table skin.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Table.Extensions
{
    public static class TableCellOutlineSaveInfoExtension
    {
        /// <summary>
        /// 转换为表格边框线条样式
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="tableSkin"></param>
        /// <returns></returns>
        public static TableCellBorderLineStyle ToTableCellBorderLine(this TableCellOutlineSaveInfo saveInfo, TableSkin tableSkin)
        {
            TableCellBorderLineStyle borderLine = new TableCellBorderLineStyle
            {
                Stroke = saveInfo.Foreground,
                Thickness = saveInfo.Thickness,
                DashStyle = GetDashStyle(saveInfo.LineType, tableSkin),
            };
            return borderLine;
        }

        /// <summary>
        /// Both branches use an offset of 2 and build a new DashStyle on every call.
        /// </summary>
        private static DashStyle GetDashStyle(string dashType, TableSkin tableSkin)
        {
            DashStyle style;
            // The comparison is exact and case-sensitive: only "Dash" gives the dashed pattern,
            // and any other value, null included, goes to the skin-or-default branch.
            if (dashType == "Dash")
            {
                style = new DashStyle
                {
                    Offset = 2,
                    Dashes = DashCollection.Dash
                };
            }
            else
            {
                style = new DashStyle
                {
                    Offset = 2,
                    // 如果主题没有定义，则使用默认值
                    Dashes = tableSkin.DashArray != null && tableSkin.DashArray.Count > 0 ? tableSkin.DashArray : DashCollection.Normal
                };
            }

            return style;
        }
    }
}
