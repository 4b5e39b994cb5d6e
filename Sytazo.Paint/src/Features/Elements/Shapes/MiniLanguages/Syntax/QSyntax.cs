/*
 * Reads four numbers as two points, sets Length to the text they span from StartIndex and passes
 * them to the visitor's Q. A missing number reads as 0 rather than failing, since the shared
 * reader returns 0 for an empty or unparsable run.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     二次贝塞尔曲线指令的语法
    /// </summary>
    internal sealed class QSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var originalText = context.OriginalText;
            var controlPoint1 = ReadPoint(originalText, ref parsingIndex);
            var controlPoint2 = ReadPoint(originalText, ref parsingIndex);
            
            context.Length = parsingIndex - context.StartIndex;
            visitor.Q(in context, controlPoint1, controlPoint2);
        }
    }
}
