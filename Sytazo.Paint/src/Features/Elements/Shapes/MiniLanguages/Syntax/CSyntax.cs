/*
 * Reads six numbers as three points, records the text they span from StartIndex and passes the
 * points to the visitor's C.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     三次贝塞尔曲线指令的语法
    /// </summary>
    internal sealed class CSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var originalText = context.OriginalText;
            var controlPoint1 = ReadPoint(originalText, ref parsingIndex);
            var controlPoint2 = ReadPoint(originalText, ref parsingIndex);
            var controlPoint3 = ReadPoint(originalText, ref parsingIndex);
            
            // For "C1 1 2 2 3 3" starting at index 0 this is 12, from the letter through the last
            // digit.
            context.Length = parsingIndex - context.StartIndex;
            visitor.C(in context, controlPoint1, controlPoint2, controlPoint3);
        }
    }
}
