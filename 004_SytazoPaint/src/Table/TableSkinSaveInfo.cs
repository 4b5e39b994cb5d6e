/*
 * Declares the storage contracts for a table skin. They cover the header fill, foreground and font
 * size, the border brush, thickness and dash array, and a list of per-row fill entries, each saved
 * as its own contract.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Brush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Paint.Table
{
    [SaveInfoContract("TableSkin", Description ="表格皮肤详细信息")]
    public class TableSkinSaveInfo : SaveInfo
    {
        [SaveInfoMember("HeaderFill", Description = "表头填充色")]
        public Brush HeaderFill { get; set; }
        /// <summary>
        /// Each entry holds one row skin, which has only a fill brush.
        /// </summary>
        [SaveInfoMember("RowSkins", Description = "行皮肤信息")]
        public IList<RowSkinDetailSaveInfo> RowSkins { get; set; }
        [SaveInfoMember("StrokeThickness", Description = "表格边框粗细")]
        public double StrokeThickness { get; set; }
        [SaveInfoMember("Stroke", Description = "表格边框色")]
        public Brush Stroke { get; set; }
        [SaveInfoMember("Dash", Description = "虚线的数组")]
        public List<double> Dash { get; set; }
        /// <summary>
        /// HeaderForeground defaults to null and HeaderFontSize to 28; these are the only members
        /// here whose attributes give a default value.
        /// </summary>
        [SaveInfoMember("HeaderForeground", DefaultValue = null, Description = "表头字色")]
        public Brush HeaderForeground { get; set; }
        [SaveInfoMember("HeaderFontSize", DefaultValue = 28, Description = "表头字号")]
        public double HeaderFontSize { get; set; }

    }

    [SaveInfoContract("RowSkinDetail", Description = "行皮肤的描述")]
    public class RowSkinDetailSaveInfo : SaveInfo
    {
        [SaveInfoMember("Fill", Description = "行填充")]
        public Brush Fill { get; set; }
    }
}
