using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;
// ReSharper disable CommentTypo

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     路径语法
    /// </summary>
    internal abstract class PathSyntax
    {
        /// <summary>
        ///     解析指定路径语法
        /// </summary>
        /// <param name="context">解析时的上下文</param>
        /// <param name="parsingIndex">解析索引</param>
        /// <param name="visitor">访问者</param>
        protected internal abstract void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor);

        /// <summary>
        ///     读取一个 <see cref="bool" />
        /// </summary>
        /// <param name="originalText">原始文本</param>
        /// <param name="parsingIndex">解析的索引，返回时指向下一位</param>
        /// <returns></returns>
        protected static bool ReadBoolean(string originalText, ref int parsingIndex)
        {
            // Any number of at least 0.5 is true, so "1" is true and "0" false. A missing number
            // reads 0, which is false.
            var value = ReadDouble(originalText, ref parsingIndex);

            return value >= 0.5;
        }

        /// <summary>
        ///     读取一个 <see cref="Point" />
        /// </summary>
        /// <param name="originalText">原始文本</param>
        /// <param name="parsingIndex">解析的索引，返回时指向下一位</param>
        /// <returns></returns>
        protected static Point ReadPoint(string originalText, ref int parsingIndex)
        {
            var x = ReadDouble(originalText, ref parsingIndex);
            var y = ReadDouble(originalText, ref parsingIndex);

            return new Point(x, y);
        }

        /// <summary>
        ///     读取一个 <see cref="Size" />
        /// </summary>
        /// <param name="originalText">原始文本</param>
        /// <param name="parsingIndex">解析的索引，返回时指向下一位</param>
        /// <returns></returns>
        protected static Size ReadSize(string originalText, ref int parsingIndex)
        {
            var width = ReadDouble(originalText, ref parsingIndex);
            var height = ReadDouble(originalText, ref parsingIndex);

            return new Size(width, height);
        }

        /// <summary>
        ///     读取一个 <see cref="double" />
        /// </summary>
        /// <param name="originalText">原始文本</param>
        /// <param name="parsingIndex">解析的索引，返回时指向下一位</param>
        /// <returns></returns>
        protected static double ReadDouble(string originalText, ref int parsingIndex)
        {
            var scanLength = 0;

            // Characters before the first number char are skipped, command letters included, so a
            // command short of numbers takes them from beyond the next letter.
            for (var scanIndex = parsingIndex; scanIndex < originalText.Length; ++scanIndex)
            {
                var stop = false;

                if (IsNumberChar(originalText[scanIndex]) &&
                    !(scanLength > 0 && (originalText[scanIndex] is '+' or '-') && (originalText[scanIndex - 1] is not ('e' or 'E'))))
                {
                    ++scanLength;
                }
                else if (scanLength == 0)
                {
                    // 跳过多余首个空格、分隔符
                    ++parsingIndex;
                }
                else
                {
                    stop = true;
                }

                var atLast = scanIndex == originalText.Length - 1;

                if (stop || atLast)
                {
                    var span = originalText.Substring(parsingIndex, scanLength);
                    // A run that does not parse reads as 0 instead of failing. A sign not after an
                    // exponent starts a new number, so "1-2" reads as 1 followed by -2.
                    var value = double.TryParse(span, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;
                    // On a terminator the index stays on it for the next read: reading 10 in "L10
                    // 20" stops at the space. If only separators remain, 0 is returned and the
                    // index reaches the end.
                    parsingIndex = !stop && atLast ? scanIndex + 1 : scanIndex;
                    return value;
                }
            }

            // Reached only when parsingIndex is already at or past the end; the index is left
            // unchanged.
            return default;
        }

        /// <summary>
        ///     获取指定的字符是否属于数值内容
        /// </summary>
        /// <param name="c">指定字符</param>
        /// <returns>
        ///     <see langword="true" /> 如果指定的字符属于数值内容, 否则返回 <see langword="false" />.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static bool IsNumberChar(char c)
        {
            // Both E and e count, so "1e5" reads as one number. Any other letter ends a
            // number, so "M1 2L3 4" needs no separator before L.
            return char.IsDigit(c) || c is '+' or '-' or '.' or 'E' or 'e';
        }
    }
}
