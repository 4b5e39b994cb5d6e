/*
 * Compares two strings by the numbers embedded in them, so that text such as "a9" orders before
 * "a10". CompareNumber walks both strings position by position. At each position it parses a
 * leading number from the remaining suffix of each string through TryGetDouble. A result of 0
 * means no numeric difference was found, and the caller must decide by other means.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Sytazo.Paint.Framework
{
    // 数字字符串比较器，用于判断兼容数字的字符串谁更大？
    internal static class NumberStringComparer
    {
        public static int CompareNumber(string content, string otherContent)
        {
            var pattern = "\\d+";

            // Both strings must contain at least one digit somewhere; otherwise there is nothing
            // numeric to compare and the result is 0.
            if (TryGetDouble(content, out _, pattern)
                && TryGetDouble(otherContent, out _, pattern))
            {
                var length = content.Length > otherContent.Length ?
                                            otherContent.Length :
                                            content.Length;

                // From here the pattern is anchored, so a number counts only if the suffix starts
                // with it. An optional minus sign and a fractional part are included.
                pattern = "^-?\\d+(\\.\\d+)?";

                for (int i = 0; i < length; i++)
                {
                    var v1 = content.Substring(i, content.Length - i);
                    var v2 = otherContent.Substring(i, otherContent.Length - i);

                    // Example, "a10" vs "a9": at position 0 neither suffix starts with a number
                    // and both characters are 'a', so the loop goes on. At position 1 it parses 10
                    // and 9 and returns 1. Equal numbers fall through to the next position, where
                    // their trailing digits are compared again.
                    if (TryGetDouble(v1, out var c1, pattern)
                        && TryGetDouble(v2, out var c2, pattern))
                    {
                        if (c1 > c2)
                        {
                            return 1;
                        }
                        else if (c1 < c2)
                        {
                            return -1;
                        }
                    }
                    else if (content[i] != otherContent[i])
                    {
                        // Differing non-numeric characters stop the scan with 0, leaving the
                        // textual order to the caller.
                        return 0;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// 尝试获取字符串序列中的数字
        /// </summary>
        /// <param name="content">需要检查的字符串</param>
        /// <param name="num">输出的数值</param>
        /// <param name="pattern">Regex 的匹配模式</param>
        private static bool TryGetDouble(string content, out double num, string pattern)
        {
            num = 0;
            // Only the first match is used; with the anchored pattern it can only be at the start
            // of the string.
            MatchCollection matches = Regex.Matches(content, pattern);
            if (matches.Count <= 0)
            {
                return false;
            }
            var first = matches[0];
            if (!first.Success)
            {
                return false;
            }
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale.
            if (!double.TryParse(first.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out num))
            {
                return false;
            }
            return true;
        }
    }
}
