/*
 * Holds compiled regular expressions for script and punctuation ranges, each wrapped in a
 * CharRangePattern, plus two pattern strings that group text for line breaking. A CharRangePattern
 * keeps two forms of one character class: unanchored to find any match, and anchored with a repeat
 * to require every character to be in range.
 */
using System.Text.RegularExpressions;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 文字的 Unicode 范围和断行用的词组模式
    /// </summary>
    internal static class RegexPatterns
    {
        internal static readonly CharRangePattern ArabicPattern = new CharRangePattern(@"[\u0600-\u06FF]");
        internal static readonly CharRangePattern ArabicSupplementPattern = new CharRangePattern(@"[\u0750-\u077F]");
        internal static readonly CharRangePattern ArabicExtendedAPattern = new CharRangePattern(@"[\u08A0-\u08FF]");
        internal static readonly CharRangePattern HebrewPattern = new CharRangePattern(@"[\u0590-\u05FF]");
        internal static readonly CharRangePattern MongolianPattern = new CharRangePattern(@"[\u1800-\u18AF]");

        /// <summary>
        /// 蒙科立字体使用的私用区编码
        /// </summary>
        internal static readonly CharRangePattern MenksoftMongolianPattern = new CharRangePattern(@"[\uE230-\uE34F]");

        internal static readonly CharRangePattern TibetanPattern = new CharRangePattern(@"[\u0F00-\u0FFF]");
        internal static readonly CharRangePattern HanziPattern = new CharRangePattern(@"[\u3400-\u4DBF\u4E00-\u9FFF\uF900-\uFAFF]");
        /// <summary>
        /// The four ranges are the ASCII punctuation blocks around digits and letters: ! to /, : to
        /// @, [ to ` and { to ~.
        /// </summary>
        internal static readonly CharRangePattern AsciiPunctuationPattern = new CharRangePattern(@"[!-/:-@\[-`{-~]");
        /// <summary>
        /// Matches either half of a surrogate pair alone, so it is meant for testing single UTF-16
        /// units.
        /// </summary>
        internal static readonly CharRangePattern Utf16SurrogatesPattern = new CharRangePattern(@"[\uD800-\uDFFF]");

        /// <summary>
        /// 换行时不拆开的连续词组：拉丁、希腊、西里尔字母和数字组成的词，连同其后的标点
        /// </summary>
        internal const string ContinuousPhrase = @"[0-9A-Za-z\u00C0-\u024F\u0370-\u03FF\u0400-\u04FF]+(['’\-.][0-9A-Za-z\u00C0-\u024F\u0370-\u03FF\u0400-\u04FF]+)*[.,:;!?%)\]}'’""]*";

        /// <summary>
        /// 可以单独换行的字符：汉字和全角标点
        /// </summary>
        internal const string IndependentPhrase = @"[\u3000-\u303F\u3400-\u4DBF\u4E00-\u9FFF\uF900-\uFAFF\uFF00-\uFFEF]";
    }

    /// <summary>
    /// 一个字符范围
    /// </summary>
    internal sealed class CharRangePattern
    {
        private readonly Regex _anyRegex;
        private readonly Regex _allRegex;

        internal CharRangePattern(string characterClass)
        {
            _anyRegex = new Regex(characterClass, RegexOptions.Compiled);
            // Anchored with a + repeat, so the Hanzi pattern passes "汉字" but rejects "汉a".
            _allRegex = new Regex($"^{characterClass}+$", RegexOptions.Compiled);
        }

        /// <summary>
        /// 文本的全部字符都在范围内
        /// </summary>
        internal bool AreAllInRange(string text) => !string.IsNullOrEmpty(text) && _allRegex.IsMatch(text);

        /// <summary>
        /// 字符在范围内
        /// </summary>
        internal bool IsInRange(char c) => _anyRegex.IsMatch(c.ToString());

        /// <summary>
        /// 文本中有字符在范围内
        /// </summary>
        internal bool ContainInRange(string text) => !string.IsNullOrEmpty(text) && _anyRegex.IsMatch(text);
    }
}
