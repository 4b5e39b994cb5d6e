/*
 * Reads one point from two numbers, sets Length to the covered text and passes the point to the
 * visitor's M. A pair after it with no letter calls M again.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     移动指定指令的语法
    /// </summary>
    internal sealed class MSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var point = ReadPoint(context.OriginalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.M(in context, point);
        }
    }
}
