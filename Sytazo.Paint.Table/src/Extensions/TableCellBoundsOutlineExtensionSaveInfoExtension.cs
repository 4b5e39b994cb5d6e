/*
 * Turns a saved cell outline record into a TableCellBorderStyle, converting each of the four side
 * outlines through the skin-aware ToTableCellBorderLine conversion.
 */
namespace Sytazo.Paint.Table.Extensions
{
    public static class TableCellBoundsOutlineExtensionSaveInfoExtension
    {
        /// <summary>
        /// 转换TableCellBorderStyle
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="tableSkin"></param>
        /// <returns></returns>
        public static TableCellBorderStyle ToTableCellBorderStyle(this TableCellBoundsOutlineExtensionSaveInfo saveInfo, TableSkin tableSkin)
        {
            // A side with no saved outline stays null rather than getting a default line, and both
            // diagonal lines are always left null.
            TableCellBorderStyle tableCellBorderStyle = new TableCellBorderStyle
            {
                LeftBorderLine = saveInfo.LeftOutline?.ToTableCellBorderLine(tableSkin),
                TopBorderLine = saveInfo.TopOutline?.ToTableCellBorderLine(tableSkin),
                RightBorderLine = saveInfo.RightOutline?.ToTableCellBorderLine(tableSkin),
                BottomBorderLine = saveInfo.BottomOutline?.ToTableCellBorderLine(tableSkin),
                //斜线属性暂时不处理。感觉比较冷门。
                LeftTopToRightBottomBorderLine = null,
                LeftBottomToRightTopBorderLine = null
            };
            // Each call returns a newly built style.
            return tableCellBorderStyle;
        }
    }
}
