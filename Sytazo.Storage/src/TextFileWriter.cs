/*
 * Writes text files after removing control characters that XML text cannot hold. SafetyContent
 * first applies a fixed replacement table. It then turns the remaining characters in 0x00–0x08,
 * 0x0B–0x0C and 0x0E–0x1F into spaces, which keeps tab, line feed and carriage return. Every write
 * method passes its content through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Sytazo.Storage
{
    /// <summary>
    /// 替代默认File.WriteTextAll的方法，以解决特殊字符写入时出现File不合规的问题。
    /// </summary>
    internal static class TextFileWriter
    {
        internal static void WriteAllXmlTextSafety(string filePath, string content)
        {
            string safetyContent = SafetyContent(content);
            File.WriteAllText(filePath, safetyContent, Encoding.UTF8);
        }

        internal static void WriteAllTextSafety(string filePath, string content)
        {
            WriteAllTextSafety(filePath, content, Encoding.UTF8);
        }

        internal static void WriteAllTextSafety(string filePath, string content, Encoding encoding)
        {
            File.WriteAllText(filePath, SafetyContent(content), encoding);
        }

        internal static string SafetyContent(string content)
        {
            // content must not be null, since Contains below would then throw.
            var safeText = content;

            foreach (var replaceKey in EscapedReplace.Keys)
            {
                if (safeText.Contains(replaceKey))
                {
                    // Example: "a\vb" becomes "a" + Environment.NewLine + "b", and "a\bb" becomes
                    // "ab". The table runs before the regex, so these characters are removed or
                    // turned into line breaks rather than spaces.
                    safeText = safeText.Replace(replaceKey, EscapedReplace[replaceKey]);
                }
            }

            // 将一定范围内的控制字符替换为空格(黑名单模式)
            safeText = Regex.Replace(safeText, @"[\x00-\x08]|[\x0B-\x0C]|[\x0E-\x1F]", " ");

            return safeText;
        }

        private static readonly Dictionary<string, string> EscapedReplace = new Dictionary<string, string>
        {
            ["\v"] = Environment.NewLine,
            ["\a"] = "",
            ["\b"] = "",
            ["\f"] = "",
            ["\0"] = "",
        };
    }
}
