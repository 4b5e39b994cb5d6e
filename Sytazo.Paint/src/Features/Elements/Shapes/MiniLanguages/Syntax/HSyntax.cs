/*
 * Reads one number as the x value, sets Length to the text covered from StartIndex and passes the
 * value to the visitor's H.
 */
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     水平线指令语法
    /// </summary>
    internal sealed class HSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var x = ReadDouble(context.OriginalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.H(in context, x);
        }
    }
}
