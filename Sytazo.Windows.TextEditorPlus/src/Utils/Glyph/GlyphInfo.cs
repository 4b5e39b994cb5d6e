/*
 * Immutable record of one character's glyph: the glyph index found for it, the character itself,
 * and the GlyphTypeface that the index belongs to, so a run can be built from them later.
 */
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Utils.Glyph
{
    /// <summary>
    /// 一个字符在字体中的字形
    /// </summary>
    public class GlyphInfo
    {
        public GlyphInfo(ushort glyphIndex, char unicodeChar, GlyphTypeface renderGlyphTypeface)
        {
            GlyphIndex = glyphIndex;
            UnicodeChar = unicodeChar;
            RenderGlyphTypeface = renderGlyphTypeface;
        }

        public ushort GlyphIndex { get; }

        public char UnicodeChar { get; }

        public GlyphTypeface RenderGlyphTypeface { get; }
    }
}
