/*
 * Measures glyph runs and fonts for layout: a run's alignment box around its baseline origin, the
 * baseline offset for a font size, and a run's size from its advance widths and line spacing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;

namespace Sytazo.Windows.TextEditorPlus.Utils.Glyph
{
    internal static class GlyphExtension
    {
        /// <summary>
        /// 字形串的对齐框，相对于基线原点
        /// </summary>
        public static Rect GetBounds(GlyphRun glyphRun)
        {
            return glyphRun.ComputeAlignmentBox();
        }

        /// <summary>
        /// 从行顶到基线的距离
        /// </summary>
        public static double GetBaseline(FontName fontName, double fontSize)
        {
            // FontFamily.Baseline is a fraction of the em size, so a baseline of 0.9 at size 20
            // gives 18.
            return fontName.GetRenderingFontFamily().Baseline * fontSize;
        }

        /// <summary>
        /// 字形串占用的尺寸，宽度是步进宽度，高度是字体的行高
        /// </summary>
        public static Size GetSize(GlyphRun glyphRun, double fontFamilyLineSpacing)
        {
            return new Size(glyphRun.AdvanceWidths.Sum(), glyphRun.FontRenderingEmSize * fontFamilyLineSpacing);
        }
    }
}
