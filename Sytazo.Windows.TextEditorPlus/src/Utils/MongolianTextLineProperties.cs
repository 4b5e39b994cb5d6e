/*
 * Fixed paragraph settings for WPF TextFormatter: left to right, left aligned, wrapping, with no
 * indent and no marker. The caller supplies only the default run properties, through
 * SetDefaultTextRunProperties.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// TextFormatter 的段落属性：从左到右、左对齐、自动换行
    /// </summary>
    internal class MongolianTextLineProperties : TextParagraphProperties
    {
        /// <summary>
        /// 段落的默认字符属性
        /// </summary>
        public TextRunProperties SetDefaultTextRunProperties { get; set; }

        public override FlowDirection FlowDirection => FlowDirection.LeftToRight;

        public override TextAlignment TextAlignment => TextAlignment.Left;

        public override double LineHeight => 0;

        public override bool FirstLineInParagraph => false;

        /// <summary>
        /// Returns whatever SetDefaultTextRunProperties holds, so it has to be set before the
        /// formatter reads it.
        /// </summary>
        public override TextRunProperties DefaultTextRunProperties => SetDefaultTextRunProperties;

        public override TextWrapping TextWrapping => TextWrapping.Wrap;

        public override TextMarkerProperties TextMarkerProperties => null;

        public override double Indent => 0;
    }
}
