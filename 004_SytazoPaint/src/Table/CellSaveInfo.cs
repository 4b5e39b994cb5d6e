/*
 * Declares the storage contract for one table cell. It holds the cell's text, background and
 * erasable flag, its row and column spans, and whether it is covered by a horizontal or vertical
 * merge. The attribute names are the keys used to save and load each member.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage;
using Brush = Sytazo.Storage.Standard.Brush;
using Size = Sytazo.Storage.Standard.Size;

namespace Sytazo.Paint.Table
{
    [SaveInfoContract("Cell", Description = "单元格")]
    public class CellSaveInfo : SaveInfo
    {
        [SaveInfoMember("Text", Description = "文字内容")]
        public TextSaveInfo Text { get; set; }
        [SaveInfoMember("HMerged", Description = "被水平合并")]
        public bool HMerged { get; set; }
        [SaveInfoMember("VMerged", Description = "被垂直合并")]
        public bool VMerged { get; set; }
        [SaveInfoMember("RowSpan", Description = "跨行数")]
        public int RowSpan { get; set; }
        [SaveInfoMember("ColumnSpan", Description = "跨列数")]
        public int ColumnSpan { get; set; }
        [SaveInfoMember("Background", Description = "背景")]
        public Brush Background { get; set; }
        [SaveInfoMember("IsErasable", Description = "是否可擦除")]
        public bool IsErasable { get; set; }
        /// <summary>
        /// Only Row and Column carry IsRuntime, which sets them apart from the other members as
        /// runtime position data.
        /// </summary>
        [SaveInfoMember("Row", IsRuntime = true, Description = "所在行-运行时")]
        public int Row { get; set; }
        [SaveInfoMember("Column", IsRuntime = true, Description = "所在列-运行时")]
        public int Column { get; set; }

    }
}
