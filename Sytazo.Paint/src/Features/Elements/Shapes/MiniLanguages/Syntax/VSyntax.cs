/*
 * Reads one number as the y value, sets Length to the text covered from StartIndex and passes the
 * value to the visitor's V.
 */
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     垂直指令的语法
    /// </summary>
    internal sealed class VSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var y = ReadDouble(context.OriginalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.V(in context, y);
        }
    }
}
