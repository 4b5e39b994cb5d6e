/*
 * Describes how a text element is stored. The contract attribute names the entry, and each member
 * attribute gives the stored name of one value: the rich text content, the fill, the border brush,
 * the border thickness and the border type. These are kept alongside the fields of
 * ElementSaveInfo.
 */
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Storage;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 文本元素的保存格式。
    /// </summary>
    [SaveInfoContract(@"Text", Description = @"文本框")]
    public class TextSaveInfo : ElementSaveInfo
    {
        [SaveInfoMember(@"RichText", Description = @"文本")]
        public RichTextSaveInfo RichText { get; set; }

        [SaveInfoMember(@"Fill", Description = @"填充")]
        public Brush Fill { get; set; }

        [SaveInfoMember(@"BorderBrush", Description = @"边框颜色")]
        public Brush BorderBrush { get; set; }

        [SaveInfoMember(@"BorderThickness", Description = @"边框粗细")]
        public double BorderThickness { get; set; }

        [SaveInfoMember(@"BorderType", Description = @"边框类型")]
        public BorderType BorderType { get; set; }
    }
}
