/*
 * Reads one point from two numbers, sets Length to the covered text and passes the point to the
 * visitor's T. Further pairs with no letter come back here through the parser.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     简写的二次贝塞尔曲线指令的语法
    /// </summary>
    internal sealed class TSyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var point = ReadPoint(context.OriginalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.T(in context, point);
        }
    }
}
