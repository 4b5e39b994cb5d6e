/*
 * Stores one paragraph: spacing, alignment, margins, indentation, direction, marker settings, its
 * runs and its line records. TextRuns, DefaultRunProperty, TextMarkerSaveInfo and Lines are
 * created lazily on first read. None of these four hands out null, even after being set to null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Storage;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 段落信息
    /// </summary>
    [SaveInfoContractAttribute("TextLine")]
    public class ParagraphSaveInfo : SaveInfo
    {
        /// <summary>
        /// 获取或设置行高，倍数行距。
        /// </summary>
        [SaveInfoMemberAttribute("LineSpacing", Description = "行高，倍数行距")]
        public double LineSpacing { get; set; } = 1;

        /// <summary>
        /// 获取或设置段落中文本行固定值行高(单位px)。
        /// </summary>
        [SaveInfoMemberAttribute("FixedLineSpacing", Description = "固定值行高(单位px)")]
        public double FixedLineSpacing { get; set; } = Double.NaN;

        /// <summary>
        /// 获取或设置文本行中文本的水平对齐方式。
        /// </summary>
        [SaveInfoMemberAttribute("TextAlignment", Description = "水平对齐方式", DefaultValue = TextAlignment.Left)]
        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        ///     获取或设置段落中的可见字符列表。
        /// </summary>
        [SaveInfoMemberAttribute("TextRuns", Description = "字符列表")]
        public List<RunSaveInfo> TextRuns
        {
            // Reading TextRuns on a paragraph without runs stores and returns a new empty list, so
            // the read itself changes state. Setting null only clears the field, and the next read
            // makes a fresh list.
            get { return this.textRuns ??= new List<RunSaveInfo>(0); }
            set { this.textRuns = value; }
        }

        /// <summary>
        /// Stays null until TextRuns is first read or set.
        /// </summary>
        private List<RunSaveInfo> textRuns;

        /// <summary>
        /// 默认属性。主要用于行无可见字符时。
        /// </summary>
        [SaveInfoMemberAttribute("DefaultRunProperty", Description = "默认字格式"), ComplexSaveInfo]
        public RunSaveInfo DefaultRunProperty
        {
            // A paragraph with no visible characters still needs a run format, so the first read
            // creates a new RunSaveInfo carrying that class's own defaults.
            get { return this.defaultRunProperty ??= new RunSaveInfo(); }
            set { this.defaultRunProperty = value; }
        }

        private RunSaveInfo defaultRunProperty;

        /// <summary>
        /// 文本行之前的边距。
        /// </summary>
        [SaveInfoMemberAttribute("MarginLeft", Description = "文本之前距离")]
        public double MarginLeft { get; set; }

        /// <summary>
        /// 获取或设置缩进的度量值。
        /// </summary>
        [SaveInfoMemberAttribute("Indent", Description = "缩进的度量值")]
        public double Indent { get; set; }

        /// <summary>
        /// 获取或设置文本行中段落的文本项目符号属性。
        /// </summary>
        [SaveInfoMemberAttribute("TextMarkerStyle", Description = "项目符号类")]
        public MarkerSaveInfo TextMarkerSaveInfo
        {
            // This property is named TextMarkerSaveInfo but uses the key TextMarkerStyle, while
            // the enum property TextMarkerStyle further down uses the key TextMarker. The
            // attribute keys, not the property names, name the stored members, so a rename must
            // leave the key strings unchanged.
            get { return this.textMarkerSaveInfo ??= new MarkerSaveInfo(); }
            set { this.textMarkerSaveInfo = value; }
        }

        private MarkerSaveInfo textMarkerSaveInfo;

        /// <summary>
        /// 段前间距。
        /// </summary>
        [SaveInfoMemberAttribute("SpaceBefore", Description = "段前间距")]
        public double SpaceBefore { get; set; }

        /// <summary>
        /// 段后间距。
        /// </summary>
        [SaveInfoMemberAttribute("SpaceAfter", Description = "段后间距")]
        public double SpaceAfter { get; set; }

        /// <summary>
        /// 行信息
        /// </summary>
        [SaveInfoMemberAttribute("Lines", Description = "行信息")]
        public List<LineSaveInfo> Lines
        {
            // Follows the same lazy empty-list pattern as TextRuns, written in the ?? with
            // assignment form, and behaves the same way.
            get { return this.lines ?? (this.lines = new List<LineSaveInfo>(0)); }
            set { this.lines = value; }
        }

        private List<LineSaveInfo> lines;

        /// <summary>
        ///     获取或设置段落方向。
        /// </summary>
        [SaveInfoMemberAttribute("Direction", Description = "段落方向(从左向右、从右向左)", DefaultValue = FlowDirection.LeftToRight)]
        public FlowDirection Direction { get; set; }

        /// <summary>
        ///     缩进级别
        /// </summary>
        [SaveInfoMemberAttribute("IndentLevel", Description = "缩进级别")]
        public int IndentLevel { get; set; }

        /// <summary>
        ///     项目符号
        /// </summary>
        [SaveInfoMemberAttribute("TextMarker", Description = "项目符号")]
        public Utils.MarkerStyle TextMarkerStyle { get; set; }

        /// <summary>
        ///     缩进模式
        /// </summary>
        [SaveInfoMemberAttribute("IndentType", Description = "缩进类型", DefaultValue = IndentType.Hanging)]
        public IndentType IndentType { get; set; }
    }
}
