/*
 * Looks up a character's glyph in a typeface and builds WPF glyph runs from glyph indexes, taking
 * each advance width from the typeface and scaling it to the font size. TryGetGlyphInfo produces
 * the GlyphInfo that BuildSingleGlyphRun wraps as one glyph before it hands off to
 * BuildLineGlyphRun.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Utils.Glyph
{
    /// <summary>
    /// 创建字形串，字形串的原点在基线上
    /// </summary>
    internal static class GlyphRunCreator
    {
        /// <summary>
        /// 字体中有这个字符的字形时返回 true
        /// </summary>
        public static bool TryGetGlyphInfo(Typeface typeface, char unicodeChar, out GlyphInfo glyphInfo)
        {
            glyphInfo = null;
            // This fails when the typeface has no physical glyph typeface or when its character
            // map lacks the character, and glyphInfo then stays null.
            if (!typeface.TryGetGlyphTypeface(out var glyphTypeface)
                || !glyphTypeface.CharacterToGlyphMap.TryGetValue(unicodeChar, out var glyphIndex))
            {
                return false;
            }

            glyphInfo = new GlyphInfo(glyphIndex, unicodeChar, glyphTypeface);
            return true;
        }

        public static GlyphRun BuildSingleGlyphRun(GlyphInfo glyphInfo, double fontSize, Point origin = default)
        {
            return BuildLineGlyphRun(new[] { glyphInfo.GlyphIndex }, glyphInfo.RenderGlyphTypeface, fontSize, origin,
                new[] { glyphInfo.UnicodeChar });
        }

        public static GlyphRun BuildLineGlyphRun(ushort[] glyphIndexes, GlyphTypeface glyphTypeface, double fontSize,
            Point origin, char[] unicodeChars)
        {
            // GlyphTypeface advance widths are in em units, so 0.5 at font size 16 gives 8;
            // glyphIndexes and unicodeChars are passed through together.
            var advanceWidths = glyphIndexes.Select(x => glyphTypeface.AdvanceWidths[x] * fontSize).ToArray();
            return new GlyphRun(glyphTypeface, 0, false, fontSize, 1.0f, glyphIndexes, origin, advanceWidths, null,
                unicodeChars, null, null, null, null);
        }
    }
}
