/*
 * Feeds one string to WPF TextFormatter as a single run with one set of run properties. Any index
 * inside the text returns the rest of the string, and any index at or past the end returns the
 * paragraph end. Text and FontRendering must both be set before formatting.
 */
using System.Globalization;
using System.Windows.Media.TextFormatting;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 给 TextFormatter 排版连写文字（蒙文等）的文本源，整段文本使用同一个字符属性
    /// </summary>
    internal class MongolianTextSource : TextSource
    {
        public string Text { get; set; }

        public MongolianTextRunProperties FontRendering { get; set; }

        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            if (textSourceCharacterIndex >= Text.Length)
            {
                // The end-of-paragraph run has length 1, which tells the formatter the paragraph
                // stops at Text.Length.
                return new TextEndOfParagraph(1);
            }

            return new TextCharacters(Text, textSourceCharacterIndex, Text.Length - textSourceCharacterIndex, FontRendering);
        }

        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            var range = new CharacterBufferRange(Text, 0, textSourceCharacterIndexLimit);
            return new TextSpan<CultureSpecificCharacterBufferRange>(textSourceCharacterIndexLimit,
                new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, range));
        }

        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return textSourceCharacterIndex;
        }
    }
}
