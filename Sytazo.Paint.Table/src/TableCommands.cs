/*
 * Defines the stored form of a table cell and two extension records for it, one holding the four
 * border lines and one holding the text margin. All of them are marked with SaveInfo attributes
 * under contract names, so a storage layer can read and write them. The extension records are tied
 * to CellSaveInfo through SaveInfoExtension rather than being members of it. CellSaveInfo carries
 * the same per-cell state that the undo code tracks (spans, merged flags, background), together
 * with text, erasability and a remark, plus a Row and a Column flagged IsRuntime. TableCommands
 * holds two settable ICommand slots for inserting math and chemical formulas; they have no initial
 * value and stay null until assigned.
 */
using System.Windows.Input;
using Sytazo.Storage;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 单元格
    /// </summary>
    [SaveInfoContract("Cell", Description = "单元格")]
    public class CellSaveInfo : SaveInfo
    {
        /// <summary>
        /// 文本框
        /// </summary>
        [SaveInfoMember("Text", Description = "文字内容")]
        public Paint.Framework.TextSaveInfo Text { get; set; }

        /// <summary>
        /// 被水平合并
        /// </summary>
        [SaveInfoMember("HMerged", Description = "被水平合并")]
        public bool HMerged { get; set; }

        /// <summary>
        /// 被垂直合并
        /// </summary>
        [SaveInfoMember("VMerged", Description = "被垂直合并")]
        public bool VMerged { get; set; }

        /// <summary>
        /// 跨行数
        /// </summary>
        [SaveInfoMember("RowSpan", Description = "跨行数")]
        public int RowSpan { get; set; }

        /// <summary>
        /// 跨列数
        /// </summary>
        [SaveInfoMember("ColumnSpan", Description = "跨列数")]
        public int ColumnSpan { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        [SaveInfoMember("Background", Description = "背景")]
        public Sytazo.Storage.Standard.Brush Background { get; set; }

        /// <summary>
        /// 是否可擦除
        /// </summary>
        [SaveInfoMember("IsErasable", Description = "是否可擦除")]
        public bool IsErasable { get; set; }

        /// <summary>
        /// 所在行（运行时保存）
        /// </summary>
        [SaveInfoMember("Row", IsRuntime = true, Description = "所在行-运行时")]
        public int Row { get; set; }

        /// <summary>
        /// 所在列（运行时保存）
        /// </summary>
        [SaveInfoMember("Column", IsRuntime = true, Description = "所在列-运行时")]
        public int Column { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [SaveInfoMember("Remark", Description = "备注")]
        public Remark.RemarkSaveInfo Remark { get; set; }
    }

    /// <summary>
    /// 保存表格单元格的边框样式
    /// </summary>
    [SaveInfoContract("TableCellBoundsOutlineExtension", Description = "表格单元格的边框样式")]
    [SaveInfoExtension("TableCellBoundsOutlineExtension", typeof(CellSaveInfo), Description = "表格单元格的边框样式")]
    public class TableCellBoundsOutlineExtensionSaveInfo : SaveInfo
    {
        /// <summary>
        /// 左边框
        /// </summary>
        [SaveInfoMember("LeftOutline")]
        public TableCellOutlineSaveInfo LeftOutline { get; set; }

        /// <summary>
        /// 上边框
        /// </summary>
        [SaveInfoMember("TopOutline")]
        public TableCellOutlineSaveInfo TopOutline { get; set; }

        /// <summary>
        /// 右边框
        /// </summary>
        [SaveInfoMember("RightOutline")]
        public TableCellOutlineSaveInfo RightOutline { get; set; }

        /// <summary>
        /// 下边框
        /// </summary>
        [SaveInfoMember("BottomOutline")]
        public TableCellOutlineSaveInfo BottomOutline { get; set; }
    }

    /// <summary>
    /// 表格单元格边框单个线条样式
    /// </summary>
    [SaveInfoContract("TableCellOutline", Description = "表格单元格的边框单个线条样式")]
    public class TableCellOutlineSaveInfo : SaveInfo
    {
        /// <summary>
        /// Starts at 2, the same value as DefaultValue on the Thickness attribute, so a newly
        /// constructed outline reports that thickness until it is set.
        /// </summary>
        private double thickness = 2;

        /// <summary>
        /// 线条粗细
        /// </summary>
        [SaveInfoMember("Thickness", Description = "轮廓粗细", DefaultValue = 2d)]
        public double Thickness { get => thickness; set => thickness = value; }

        /// <summary>
        /// 线条颜色
        /// </summary>
        [SaveInfoMember("Foreground", Description = "轮廓颜色")]
        public Sytazo.Storage.Standard.Brush Foreground { get; set; }

        /// <summary>
        /// 虚线类型
        /// </summary>
        [SaveInfoMember("LineType", Description = "虚线样式")]
        public string LineType { get; set; }
    }

    /// <summary>
    /// 保存表格单元格边框距离文本框距离
    /// </summary>
    [SaveInfoContract("TableCellTextMarginExtension", Description = "表格单元格文本框边距")]
    [SaveInfoExtension("TableCellTextMarginExtension", typeof(CellSaveInfo), Description = "表格单元格文本框边距")]
    public class TableCellTextMarginExtensionSaveInfo : SaveInfo
    {
        /// <summary>
        /// 方格内留白
        /// </summary>
        [SaveInfoMember("TextMargin", Description = "表格单元格文本框边距")]
        public Sytazo.Storage.Standard.Thickness TextMargin { get; set; }
    }

    /// <summary>
    /// 表格命令
    /// </summary>
    public static class TableCommands
    {
        /// <summary>插入数学公式</summary>
        public static ICommand InsertMathFormulaWindow { get; set; }

        /// <summary>插入化学公式</summary>
        public static ICommand InsertChemicalFormulaWindow { get; set; }
    }
}
