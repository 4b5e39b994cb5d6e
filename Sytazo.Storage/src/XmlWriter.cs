/*
 * Strips control characters that XML 1.0 does not allow from text and writes the result to a file.
 * Both write overloads pass the content through SafetyContent before File.WriteAllText, which
 * creates or overwrites the file.
 */
namespace Sytazo.Storage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    internal static class XmlWriter
    {
        private static readonly Dictionary<string, string> EscapedReplace = new Dictionary<string, string>
        {
            { "\v", Environment.NewLine },
            {"\a",""},
            {"\b",""},
            {"\f",""},
            {"\0",""}
        };
        internal static void WriteAllTextSafety(string filePath, string content)
        {
            // Encoding.UTF8 writes a byte order mark at the start of the file.
            WriteAllTextSafety(filePath, content, Encoding.UTF8);
        }

        internal static void WriteAllTextSafety(string filePath, string content, Encoding encoding)
        {
            File.WriteAllText(filePath, SafetyContent(content), encoding);
        }

        /// <summary>
        /// Only C0 controls other than tab, LF and CR become spaces, so "a\x01b" yields "a b".
        /// Nothing from \x20 upward is changed, and null content makes Regex.Replace throw.
        /// </summary>
        internal static string SafetyContent(string content)
        {
            // 1.\x09 Tab
            // 2.\x0A LF
            // 3.\x0D CR
            // 4.\x20-\uD7FF
            // 5.\uE000-\uFFFD
            // 6.\u10000-\u10FFFF
            string safetyContent = Regex.Replace(content, @"[\x00-\x08]|[\x0B-\x0C]|[\x0E-\x1F]", " ");

            foreach (string s in EscapedReplace.Keys)
            {
                if (safetyContent.Contains(s))
                {
                    safetyContent = safetyContent.Replace(s, EscapedReplace[s]);
                }
            }
            return safetyContent;
        }
    }
}
