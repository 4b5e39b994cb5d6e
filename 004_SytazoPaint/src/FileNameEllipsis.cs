/*
 * Shortens an over-long file name by cutting characters from the name part just before its last
 * few characters and inserting "...", keeping the extension; names without a dot, or with too
 * short a name part, come back unchanged.
 */
using System;
using System.Text;

namespace Sytazo.Paint
{
    public static class FileNameEllipsis
    {
        public static string Trimming(string str)
        {
            const int maxLength = 13;
            const int nameMaintainLength = 4;
            return Trimming(str, maxLength, nameMaintainLength);
        }

        public static string Trimming(string str, int maxLength, int nameMaintainLength)
        {
            if (string.IsNullOrEmpty(str) || str.Length <= maxLength)
            {
                return str;
            }

            int iLastIndexOf = str.LastIndexOf(".", StringComparison.Ordinal);
            if (iLastIndexOf < 0)
            {
                return str;
            }

            // Example with limits 13 and 4: "abcdefghij.txt" (14 chars) has its dot at 10 and
            // exceeds by 1, so left is "abcde" and right is "ghij.txt", giving "abcde...ghij.txt",
            // which is always maxLength + 3 long.
            int exceededLength = str.Length - maxLength;
            if (iLastIndexOf - nameMaintainLength - exceededLength < 0)
            {
                return str;
            }

            string leftStr = str.Substring(0, iLastIndexOf - nameMaintainLength - exceededLength);
            string rightStr = str.Substring(iLastIndexOf - nameMaintainLength, str.Length - iLastIndexOf + nameMaintainLength);
            var sbNewStr = new StringBuilder();
            sbNewStr.Append(leftStr);
            sbNewStr.Append("...");
            sbNewStr.Append(rightStr);
            return sbNewStr.ToString();
        }
    }
}
