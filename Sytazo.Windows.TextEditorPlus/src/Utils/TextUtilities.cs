/*
 * Static text helpers for the editor. Script and symbol checks classify strings for
 * vertical-layout rotation, ligature handling and flow direction. Validators test input against
 * regexes or flag-built patterns. Splitters turn strings into TextChar lists and find the next
 * paragraph break. Most classifiers throw ArgumentNullException on null or empty input. The
 * regex-based ones count a string as matching only when the first match's value equals the whole
 * string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Automation.Peers;
using System.Windows.Media.TextFormatting;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;


namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    ///     TextUtilities
    /// </summary>
    internal static class TextUtilities
    {
        /// <summary>
        /// 判断字符是否需要旋转90度(中文竖排时需要)
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否需要旋转</returns>
        internal static bool IsChineseSymbolNeedRotation(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            const string chineseSymbolRotationPattern =
                @"([\u0028-\u0029]" + "|" + @"[\u005b]" + "|"+ @"[\u2026]" +"|" + @"[\u005d]" + "|" + @"[\u007b]" + "|" + @"[\u2014]" + "|" + @"[\u007d]"
                + "|" + @"[\u0025-\u0026]" + "|" + @"[\uff08-\uff09]" + "|" + @"[\u3008-\u3011]" + "|" + @"[\u3014-\u301b]"  + "|" + @"[\ufe59-\ufe5e]" + ")";
            // The pattern has no quantifier, so the first match is a single character. This means
            // only one-character strings can return true: "（" passes, while "()" matches just "("
            // and fails.
            return Regex.Match(text, chineseSymbolRotationPattern).Value.Equals(text);
        }

        /// <summary>
        /// 判断字符是否为中文标点符
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否为中文标点符</returns>
        internal static bool IsChineseSymbol(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            const string chineseSymbolPattern = @"([\u2014-\u2026]" 
                + "|" + @"[\u3000-\u303F]" + "|" + @"[\uFF01-\uFF0F]" + "|" + @"[\uFF1A-\uFF20]" 
                + "|" + @"[\uFF3B-\uFF40]" + "|" + @"[\uFF5B-\uFF5E]" + ")";
            // Same whole-string test with a single-character pattern, so any string longer than
            // one character returns false.
            return Regex.Match(text, chineseSymbolPattern).Value.Equals(text);
        }

        /// <summary>
        /// 判断字符是否为ASCII标点符号
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否为ASCII标点符号</returns>
        internal static bool IsAsciiPunctuation(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("text");
            }

            // Unlike the checks above, this one uses the pattern's AreAllInRange helper instead of
            // a regex match.
            return RegexPatterns.AsciiPunctuationPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 判断字符是否是蒙语
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是蒙语</returns>
        internal static bool IsMongolian(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            // The string passes when either the MongolianPattern check or the
            // MenksoftMongolianPattern check succeeds on its own.
            return RegexPatterns.MongolianPattern.AreAllInRange(text)
                   || RegexPatterns.MenksoftMongolianPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 判断字符是否是阿拉伯语，已适配阿拉伯语补充语和扩展-A
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是阿拉伯语</returns>
        internal static bool IsArabic(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            // The three Arabic block checks are tried in order, and the first that succeeds makes
            // the result true.
            return RegexPatterns.ArabicPattern.AreAllInRange(text)
                   || RegexPatterns.ArabicSupplementPattern.AreAllInRange(text)
                   || RegexPatterns.ArabicExtendedAPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 判断字符是否是连写文字（蒙语、藏语或阿拉伯语）
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是连写文字</returns>
        internal static bool IsLigature(string text)
        {
            // IsMongolian runs first, so null or empty input throws from there before the other
            // checks.
            return IsMongolian(text) || IsTibetan(text) || IsArabic(text);
        }

        /// <summary>
        /// 判读字符的方向是否是从右到左（用于阿拉伯语的反序问题）
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>字符的方向是否是从右到左</returns>
        internal static bool IsRightToLeftLigature(string text)
        {
            // Only Arabic counts here, so Hebrew strings return false, although GetFlowDirection
            // treats Hebrew as right-to-left.
            return IsArabic(text);
        } 

        /// <summary>
        /// 判读字符是否是希伯来语
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是希伯来语</returns>
        internal static bool IsHebrew(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            return RegexPatterns.HebrewPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 判断字符是否是藏语
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是藏语</returns>
        internal static bool IsTibetan(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            return RegexPatterns.TibetanPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 判断字符是否是汉字
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否是汉字</returns>
        internal static bool IsHanzi(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            return RegexPatterns.HanziPattern.AreAllInRange(text);
        }

        /// <summary>
        /// 获取字符的流动方向
        /// </summary>
        /// <param name="textChar">文本字符</param>
        /// <returns>字符的流动方向</returns>
        internal static CharFlowDirection GetFlowDirection(TextChar textChar)
        {
            // Order matters. Whitespace is Neutral before any script test. Arabic or Hebrew gives
            // RightToLeft. ASCII punctuation gives Neutral. Everything else, including CJK and
            // Latin letters, gives LeftToRight. Example: " " returns Neutral without reaching the
            // script checks.
            string text = textChar.TextCharObject;
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                return CharFlowDirection.Neutral;
            }

            if (RegexPatterns.ArabicPattern.AreAllInRange(text) 
                || RegexPatterns.HebrewPattern.AreAllInRange(text))
            {
                return CharFlowDirection.RightToLeft;
            }

            if (IsAsciiPunctuation(text))
            {
                return CharFlowDirection.Neutral;
            }

            return CharFlowDirection.LeftToRight;
        }

        /// <summary>
        /// 判断是否为空白字符
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>是否为空白字符</returns>
        internal static bool IsBlankSpace(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException();
            }

            // Only the exact one-space string is blank: a tab, "  " or the empty string return
            // false, and only null throws.
            return text.Equals(" ");
        }

        /// <summary>
        /// 正则匹配
        /// </summary>
        internal static bool IsValidInputByRegexString(string regex, string newText)
        {
            // Empty or null input always passes, whatever the regex.
            if (string.IsNullOrEmpty(newText))
            {
                return true;
            }

            // The pattern needs no anchors, because equality with the first match's value requires
            // that match to start at 0 and cover the entire input.
            return Regex.Match(newText, regex).Value.Equals(newText);
        }

        internal static bool IsValidInputByRegex(Regex regex, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            // Same whole-string rule as the string overload, using a pre-built Regex instance.
            return regex.Match(text).Value.Equals(text);
        }


        /// <summary>
        /// 通过输入类型判断字符串是否能通过类型输出
        /// </summary>
        /// <param name="acceptingInputType">接收的输入字符类型</param>
        /// <param name="newText">字符串</param>
        /// <returns>该字符串是否匹配输入类型</returns>
        internal static bool IsValidInputByAcceptingInputType(AcceptingInputTypes acceptingInputType, string newText)
        {
            // Builds an alternation from each set flag, for example Letters|Number gives
            // "^([a-zA-Z]|[0-9])+". Then "ab12" matches fully and passes, while "ab-12" matches
            // only "ab" and fails. When none of the handled flags is set, the pattern is "^()+",
            // whose match is empty, so any non-empty input fails.
            StringBuilder pattern = new StringBuilder();
            // All, or empty input, accepts without building a pattern.
            if (acceptingInputType.HasFlag(AcceptingInputTypes.All) || string.IsNullOrEmpty(newText))
            {
                return true;
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.Letters))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append("[a-zA-Z]");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.LowerLetters))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append("[a-z]");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.UpperLetters))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append("[A-Z]");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.Hanzi))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append("[\\u4e00-\\u9fbb]");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.Number))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append("[0-9]");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.NewLine))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                // The newline alternative is the two-character sequence CR LF, so a lone "\n"
                // passes only if Blank (\s) is also accepted.
                pattern.Append(@"\r\n");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.Blank))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append(@"\s");
            }

            if (acceptingInputType.HasFlag(AcceptingInputTypes.English))
            {
                if (pattern.Length > 0)
                {
                    pattern.Append("|");
                }

                pattern.Append(@"[-,.?:;'""!`]|(-{2})|(/.{3})|(/(/))|(/[/])|({})");
            }

            // Only the start is anchored; the final equality check supplies the full-length
            // requirement.
            pattern.Insert(0, @"^(");
            pattern.Append(@")+");

            return Regex.Match(newText, pattern.ToString()).Value.Equals(newText);
        }

        /// <summary>
        /// 判断字符是否需要旋转90度(中文竖排时需要)
        /// </summary>
        /// <param name="text">判断项的文本</param>
        /// <returns>是否需要旋转</returns>
        internal static bool NeedRotation(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException();
            }

            // The trailing + lets a run of qualifying characters match, so multi-character strings
            // can pass here: "abc" passes, while "ab中" matches only "ab" and fails.
            const string needRotationPattern = @"("
                                               + @"[\u0000-\u00FF]" + "|" + @"[\u0030-\u0039]" + "|"
                                               + @"[\u1800-\u18AF]" + "|" + @"[\u0028-\u0029]" + "|"
                                               + @"[\u005b]" + "|" + @"[\u2026]" + "|"
                                               + @"[\u005d]" + "|"
                                               + @"[\u007b]" + "|" + @"[\u2014]" + "|"
                                               + @"[\u007d]" + "|" + @"[\u0025-\u0026]" + "|"
                                               + @"[\uff08-\uff09]" + "|" + @"[\u3008-\u3011]" + "|"
                                               + @"[\u3014-\u301b]" + "|" + @"[\ufe59-\ufe5e]" + ")+";
            return Regex.Match(text, needRotationPattern).Value.Equals(text);
        }

        /// <summary>
        /// 当前字符串是否需要旋转
        /// </summary>
        internal static bool IsMarkerStringNeedRotation(string markerString)
        {
            if (string.IsNullOrEmpty(markerString))
            {
                throw new ArgumentNullException();
            }

            const string markerRotationPattern =
                @"([\u25b6]" + "|" + @"[\u221a]" + "|" + @"[\u0030-\u0039]" + "|"
                + @"[\u0041-\u005A]" + "|" + @"[\u0061-\u007A]" + "|"
                + @"[\u2460-\u249b]" + "|" + @"[\u3251-\u3289]" + "|"
                + @"[\u32b1-\u32cb]" + "|" + @"[\u2160-\u217b]" + ")";
            // No quantifier, so only a single character can match: "A" and "5" pass, while "10"
            // matches just "1" and fails.
            return Regex.Match(markerString, markerRotationPattern).Value.Equals(markerString);
        }

        /// <summary>
        /// Every "\r", "\n" or "\r\n" becomes the two objects "\r","\n", so "a\r\nb" gives a, \r,
        /// \n, b and "\n\r" gives two pairs. A surrogate is joined with the next unit only when
        /// that unit is also a surrogate; a surrogate without such a partner is kept as its own
        /// TextChar.
        /// </summary>
        internal static List<ICharObject> GetCharsFromText(this string text)
        {
            var result = new List<ICharObject>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    // Consumes the '\n' of a CR LF pair, and also the second '\n' of "\n\n", so
                    // that pair yields a single "\r","\n".
                    if (i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }

                    result.Add(new TextChar("\r"));
                    result.Add(new TextChar("\n"));
                }
                else if (RegexPatterns.Utf16SurrogatesPattern.IsInRange(text[i]))
                {
                    // 处理Unicode扩展
                    if (i + 1 < text.Length && RegexPatterns.Utf16SurrogatesPattern.IsInRange(text[i + 1]))
                    {
                        result.Add(new TextChar(new string(new[] { text[i]  , text[i + 1] })));
                        i++;
                    }
                    else
                    {
                        result.Add(new TextChar(text[i].ToString()));
                    }
                }
                else
                {
                    result.Add(new TextChar(text[i].ToString()));
                }
            }

            return result;
        }

        /// <summary>
        /// 获取从当前位置开offset开始到TextLength为止字符串中"\r\n","\n","\r"中的任一匹配字符串的范围
        /// </summary>
        /// <param name="chars">字符</param>
        /// <param name="startOffset">开始位置</param>
        /// <returns>从当前位置开offset开始到TextLength为止字符串中"\r\n","\n","\r"中的任一匹配字符串的范围</returns>
        internal static SimpleSegment NextNewParagraph([NotNull] IReadOnlyList<ICharObject> chars, int startOffset)
        {
            if (chars == null)
            {
                throw new ArgumentNullException("chars cannot be null.");
            }

            if (startOffset < 0)
            {
                throw new InvalidOperationException("offset cannot less than 0.");
            }

            // startOffset equal to Count is allowed; the scan then finds nothing and returns
            // SimpleSegment.Invalid.
            if (startOffset > chars.Count)
            {
                throw new InvalidOperationException("offset cannot larger than TextLength.");
            }

            // Seach for the next newline
            int pos = -1;
            // Finds the first object whose text is "\r" or "\n" at or after startOffset.
            for (int pos2 = startOffset; pos2 < chars.Count; pos2++)
            {
                if (chars[pos2].ToText().Equals("\r") || chars[pos2].ToText().Equals("\n"))
                {
                    pos = pos2;
                    break;
                }
            }

            if (pos < 0)
            {
                return SimpleSegment.Invalid;
            }

            // A "\r" followed by "\n" gives a segment of length 2; any other break gives length 1.
            // Example: [a,\r,\n,b] from offset 0 returns (1,2).
            if (chars[pos].ToText().Equals("\r") && pos + 1 < chars.Count && chars[pos + 1].ToText().Equals("\n"))
            {
                return new SimpleSegment(pos, 2);
            }
            else
            {
                return new SimpleSegment(pos, 1);
            }
        }
    }
}
