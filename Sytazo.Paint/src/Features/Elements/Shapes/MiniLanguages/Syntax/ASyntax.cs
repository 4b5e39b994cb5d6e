/*
 * Reads an arc's seven numbers (two radii, rotation, two flags and the end point), records the
 * text they span and passes them to the visitor's A.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Syntax
{
    /// <summary>
    ///     弧形指令的语法
    /// </summary>
    internal sealed class ASyntax : PathSyntax
    {
        /// <inheritdoc/>
        protected internal override void Parse(ref CommandContext context, ref int parsingIndex, IPathSyntaxVisitor visitor)
        {
            var originalText = context.OriginalText;
            var radii = ReadSize(originalText, ref parsingIndex);
            var rotation = ReadDouble(originalText, ref parsingIndex);
            // Each flag is a number that counts as true at 0.5 or more, so "A5 5 0 1 0 9 9" gives
            // isLarge true and isClockwise false.
            var isLarge = ReadBoolean(originalText, ref parsingIndex);
            var isClockwise = ReadBoolean(originalText, ref parsingIndex);
            var destination = ReadPoint(originalText, ref parsingIndex);

            context.Length = parsingIndex - context.StartIndex;
            visitor.A(in context, radii, rotation, isLarge, isClockwise, destination);
        }
    }
}
