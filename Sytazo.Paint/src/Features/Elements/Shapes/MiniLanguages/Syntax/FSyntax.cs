/*
 * Reads a single number as a fill-rule flag and passes it to the visitor's F.
 */
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     填充规则指令的语法
    /// </summary>
    internal sealed class FSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            // The read boolean is negated, so "F0" yields true, while "F1" or any value of 0.5 and
            // up yields false.
            var isEvenOddOtherwiseNonzero = !ReadBoolean(context.OriginalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.F(in context, isEvenOddOtherwiseNonzero);
        }
    }
}
