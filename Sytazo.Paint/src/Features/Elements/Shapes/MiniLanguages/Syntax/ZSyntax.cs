/*
 * Reads no numbers, so the index stays just past the letter. Length is fixed at 1 to cover the
 * letter alone before the visitor's Z is called.
 */
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     闭合指令的语法
    /// </summary>
    internal sealed class ZSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            context.Length = 1;
            visitor.Z(in context);
        }
    }
}
