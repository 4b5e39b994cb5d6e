/*
 * Describes a paragraph's bullet or number marker: its glyph, font, numbering data, colour and
 * size, with a member-wise copy and an emptiness test.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    [SaveInfoContractAttribute("TextMarker", Description = "文本项目符号")]
    public class MarkerSaveInfo : SaveInfo
    {
        /// <summary>
        /// 获取或设置项目符号字体类型。
        /// </summary>
        [SaveInfoMemberAttribute("FontFamily", Description = "项目符号字体类型")] public FontFamily FontFamily { get; set; }

        /// <summary>
        /// 获取或设置项目符号字符
        /// </summary>
        [SaveInfoMemberAttribute("Char", Description = "项目符号字符")] public string Char { get; set; }

        /// <summary>
        /// 项目符号数字
        /// </summary>
        [SaveInfoMemberAttribute("AutoNumber", Description = "项目符号数字")]
        public AutoNumberSaveInfo AutoNumber { get; set; }

        /// <summary>
        /// Marked CanBeNull and given no default, so readers should expect null here.
        /// </summary>
        [CanBeNull, SaveInfoMember("Foreground", Description = "项目符号前景色")] public Brush Foreground { get; set; }

        /// <summary>
        /// Assigns each of the five declared properties one by one, so a property added later must
        /// also be added here or clones will lose it.
        /// </summary>
        public MarkerSaveInfo Clone()
        {
            var markerSaveInfo = new MarkerSaveInfo()
            {
                FontFamily = this.FontFamily,
                Char = this.Char,
                AutoNumber = this.AutoNumber,
                Foreground = this.Foreground,
                FontSize = this.FontSize,
            };
            return markerSaveInfo;
        }

        public bool IsEmpty()
        {
            // A marker counts as empty only when it has neither a glyph nor numbering. Char ""
            // with a null AutoNumber is empty, but any non-empty Char is not. Font, colour and
            // size are ignored.
            if (String.IsNullOrEmpty(this.Char) && this.AutoNumber == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        [SaveInfoMember("FontSize", Description = "项目符号字体大小"), DoubleRangeChecker(Minimum = 1, Maximun = 10000)]
        public double FontSize { get; set; }
    }
}
