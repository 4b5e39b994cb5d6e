/*
 * Two string helpers for text layout. One counts character units by their encoded byte length, and
 * the other measures the rendered width of a string in a given font and size.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Texts
{
    public static class StringLengthExtension
    {
        /// <summary>
        /// 返回该字符串的单位长度
        /// </summary>
        /// <param name="s">要计算的字符串</param>
        /// <returns>返回字符串的单位长度，一个汉字为2个，英文字母为1个</returns>
        public static int ByteLength(this string s)
        {
            int sum = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // Each character is encoded alone with Encoding.Default, and any encoding longer
                // than one byte counts as 2. On a code page where a Chinese character takes two
                // bytes, "a汉" gives 3.
                if (System.Text.Encoding.Default.GetBytes(s.Substring(i, 1)).Length > 1)
                {
                    sum += 2;
                }
                else
                {
                    sum += 1;
                }
            }

            return sum;
        }

        /// <summary>
        /// 获取设置字体大小和字体后文件的宽度
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="fontFamily">字体字体系列</param>
        /// <returns>文本宽度</returns>
        public static double GetFormattedTextWidth(this string text, double fontSize, string fontFamily)
        {
            // Measured with the invariant culture, left to right, and no wrapping width.
            // FormattedText.Width leaves out trailing whitespace.
            var formattedText = new FormattedText(text,
                                             CultureInfo.InvariantCulture,
                                             FlowDirection.LeftToRight,
                                             new Typeface(fontFamily),
                                             fontSize,
                                             Brushes.Black);
            return formattedText.Width;
        }
    }
}
