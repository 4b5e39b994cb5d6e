/*
 * Root record of a rich text box, holding its sizing, arranging type, vertical alignment,
 * paragraph list and a plain-text copy.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// 存储富文本中的丰富文本信息，这些信息包括格式等等，表现在文本视图中，这些格式信息除了纯文本信息外，还有如粗体、斜体、字体信息等等。
    /// </summary>
    [SaveInfoContractAttribute("RichText")]
    public class RichTextSaveInfo : SaveInfo
    {
        /// <summary>
        /// 文本框大小符合内容。
        /// </summary>
        [SaveInfoMemberAttribute("SizeToContent")]
        public SizeToContent SizeToContent { get; set; }

        /// <summary>
        /// 获取或设置文本框排版类型。<see cref="ArrangingType"/>
        /// </summary>
        [SaveInfoMemberAttribute("ArrangingType", DefaultValue = ArrangingType.Horizontal)]
        public ArrangingType ArrangingType { get; set; }

        /// <summary>
        /// 获取或设置文本沿垂直轴的对齐方式。
        /// </summary>
        [SaveInfoMemberAttribute("VerticalTextAlignment")]
        public VerticalAlignment VerticalTextAlignment { get; set; }

        /// <summary>
        /// 段落集合。
        /// </summary>
        [SaveInfoMemberAttribute("TextLines")] public List<ParagraphSaveInfo> Paragraphs
        {
            // Paragraphs is serialized under the key TextLines and backed by a field named lines.
            // Unlike the paragraph's lazy lists, this list is created once at construction and
            // never recreated, so assigning null makes the getter return null.
            get { return this.lines; }
            set { this.lines = value; }
        }

        /// <summary>
        /// Starts as an empty list, so a new object reports zero paragraphs rather than null.
        /// </summary>
        private List<ParagraphSaveInfo> lines = new List<ParagraphSaveInfo>();

        /// <summary>
        ///     纯文本
        /// </summary>
        [SaveInfoMember("Text", Description = "纯文本")]
        public string Text { get; set; }
    }
}
