/*
 * Defines the storage contracts for a table element. A table holds a skin, a list of column
 * widths, padding values and a list of rows, and each row holds a height and its cells. The skin
 * holds header styling, the border stroke, a dash pattern and a list of per-row fills. The
 * SaveInfoContract and SaveInfoMember attributes give each type and property the name it is stored
 * under. CloneElement gives every cell remark of the element it is called on a fresh Id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// Top-level table contract; Rows is its only member marked IsRequired, and IsWholeTable is its
    /// only member marked as runtime.
    /// </summary>
    [SaveInfoContract("Table", Description = "表格")]
    public class TableSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// The properties below only read and write these fields, with no checks, so a null skin or
        /// list is kept exactly as assigned.
        /// </summary>
        private TableSkinSaveInfo _skin;
        private List<double> _columnWidths;
        private List<RowSaveInfo> _rows;

        /// <summary>
        /// Regenerates remark Ids in place over Rows and returns this same object rather than a new
        /// one. It needs Rows and every row's Cells to be non-null, since ForEach is called on each
        /// of them.
        /// </summary>
        protected override ElementSaveInfo CloneElement()
        {
            SetNewRemarkId(Rows);
            return this;
        }
        /// <summary>
        /// 设置备注信息备注Id，复制时生成新的备注Id
        /// </summary>
        private void SetNewRemarkId(List<RowSaveInfo> rows)
        {
            rows.ForEach(r =>
            {
                r.Cells.ForEach(c =>
                {
                    if (c.Remark != null)
                    {
                        // Format "N" gives 32 hex digits with no hyphens. Cells without a remark
                        // are left unchanged.
                        c.Remark.Id = Guid.NewGuid().ToString(@"N");
                    }
                });
            });
        }
        /// <summary>
        /// 表格皮肤
        /// </summary>
        [SaveInfoMember("Skin", Description = "皮肤详细信息")]
        public TableSkinSaveInfo Skin
        {
            get { return _skin; }
            set { _skin = value; }
        }

        /// <summary>
        /// 需要设置的列宽
        /// </summary>
        [SaveInfoMember("ColumnWidths", Description = "列宽列表")]
        public List<double> ColumnWidths
        {
            get { return _columnWidths; }
            set { _columnWidths = value; }
        }

        /// <summary>
        /// 表格中行内容
        /// </summary>
        [SaveInfoMember("Rows", IsRequired = true, Description = "行内容")]
        public List<RowSaveInfo> Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }
        /// <summary>
        /// 是否为完整的表格。
        /// </summary>
        [SaveInfoMember("IsWholeTable", IsRuntime = true, Description = "是否为完整表格-运行时")]
        public bool IsWholeTable {  get; set; } = true;


        /// <summary>
        /// The attribute declares 24 as the stored default, but the field starts at 0 until a value
        /// is assigned.
        /// </summary>
        private double _cellHPadding;
        /// <summary>
        /// 单元格的横向内边距
        /// </summary>
        [SaveInfoMember("CellHPadding", DefaultValue = 24, Description = "单元格的横向内边距")]
        public double CellHPadding
        {
            get { return _cellHPadding; }
            set { _cellHPadding = value; }
        }

        /// <summary>
        /// Same as the horizontal padding: the attribute default is 24, and the field starts at 0.
        /// </summary>
        private double _cellVPadding;
        /// <summary>
        /// 单元格的纵向内边距
        /// </summary>
        [SaveInfoMember("CellVPadding", DefaultValue = 24, Description = "单元格的纵向内边距")]
        public double CellVPadding
        {
            get { return _cellVPadding; }
            set { _cellVPadding = value; }
        }

    }

    [SaveInfoContract("TableSkin", Description = "表格皮肤详细信息")]
    public class TableSkinSaveInfo : SaveInfo
    {
        private TableSkinType? _tableSkinType;
        private Brush _headerFill;
        /// <summary>
        /// Typed as IList rather than List, unlike the other list fields, so any IList
        /// implementation can be assigned.
        /// </summary>
        private IList<RowSkinDetailSaveInfo> _rowSkins;
        private double _strokeThickness;
        private Brush _stroke;
        /// <summary>
        /// Dash values are kept as given, with no check on their count or sign.
        /// </summary>
        private List<double> _dash;

        /// <summary>
        /// 表格的皮肤样式
        /// </summary>
        [SaveInfoMember("TableSkin", Description = "表格皮肤样式，Null表示表格没有使用预置样式。")]
        public TableSkinType? TableSkinType
        {
            get { return _tableSkinType; }
            set { _tableSkinType = value; }
        }

       

        /// <summary>
        /// 表头填充色
        /// </summary>
        [SaveInfoMember("HeaderFill", Description = "表头填充色")]
        public Brush HeaderFill
        {
            get { return _headerFill; }
            set { _headerFill = value; }
        }

        /// <summary>
        /// 行皮肤样式列表
        /// </summary>
        [SaveInfoMember("RowSkins", Description = "行皮肤信息")]
        public IList<RowSkinDetailSaveInfo> RowSkins
        {
            get { return _rowSkins; }
            set { _rowSkins = value; }
        }

        /// <summary>
        /// 边线粗细
        /// </summary>
        [SaveInfoMember("StrokeThickness", Description = "表格边框粗细")]
        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; }
        }
        /// <summary>
        /// 边框色
        /// </summary>
        [SaveInfoMember("Stroke", Description = "表格边框色")]
        public Brush Stroke
        {
            get { return _stroke; }
            set { _stroke = value; }
        }

        /// <summary>
        /// 虚线的数组描述
        /// </summary>
        [SaveInfoMember("Dash", Description = "虚线的数组")]
        public List<double> Dash
        {
            get { return _dash; }
            set { _dash = value; }
        }

        /// <summary>
        /// The attribute default of null matches this field's initial value. HeaderFontSize
        /// declares 28, but its auto-property starts at 0.
        /// </summary>
        private Brush _headerForeground;
        /// <summary>
        /// 表头字色。
        /// </summary>
        [SaveInfoMember("HeaderForeground", Description = "表头字色", DefaultValue = null)]
        public Brush HeaderForeground
        {
            get { return _headerForeground; }
            set { _headerForeground = value; }
        }

        /// <summary>
        /// 表头字号。
        /// </summary>
        [SaveInfoMember("HeaderFontSize", Description = "表头字号", DefaultValue = 28)]
        public double HeaderFontSize { get; set; }
    }

    /// <summary>
    /// Holds only a fill brush for one row style. The skin keeps these in RowSkins.
    /// </summary>
    [SaveInfoContract("RowSkinDetail", Description = "行皮肤的描述")]
    public class RowSkinDetailSaveInfo : SaveInfo
    {
        private Brush _fill;

        /// <summary>
        /// 行填充色
        /// </summary>
        [SaveInfoMember("Fill", Description = "行填充")]
        public Brush Fill
        {
            get { return _fill; }
            set { _fill = value; }
        }

    }

    /// <summary>
    /// One table row: its height and the cells it contains.
    /// </summary>
    [SaveInfoContract("Row", Description = "行详细信息")]
    public class RowSaveInfo : SaveInfo
    {
        private double _height;
        private List<CellSaveInfo> _cells;

        /// <summary>
        /// 行高
        /// </summary>
        [SaveInfoMember("Height", Description = "行高")]
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// 该行中的单元格
        /// </summary>
        [SaveInfoMember("Cells", Description = "单元格详情")]
        public List<CellSaveInfo> Cells
        {
            get { return _cells; }
            set { _cells = value; }
        }
    }

}
