/*
 * Declares the storage contract for one table row: its height and the saved details of each of its
 * cells.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Sytazo.Storage;

namespace Sytazo.Paint.Table
{
    [SaveInfoContract("Row", Description = "行详细信息")]
    public class RowSaveInfo : SaveInfo
    {
        [SaveInfoMember("Height", Description = "行高")]
        public double Height { get; set; }
        [SaveInfoMember("Cells", Description = "单元格详情")]
        public List<CellSaveInfo> Cells { get; set; }

    }
}
