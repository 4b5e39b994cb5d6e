/*
 * Holds the horizontal and vertical reference lines of one or more elements and can narrow them to
 * one kind. The constructor sets each line's Orientation from the list it is in, so AlignLines and
 * the builder can rely on it. The arrays stay internal for the alignment code, and the public API
 * exposes them only as sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    public class ElementAlignments
    {
        internal AlignmentLine[] HorizontalLineArray;
        internal AlignmentLine[] VerticalLineArray;

        public IEnumerable<AlignmentLine> HorizontalLines
        {
            // Skip(0) returns a new sequence over the array rather than the array itself, so
            // callers cannot cast it back and replace entries.
            get { return HorizontalLineArray.Skip(0); }
        }

        public IEnumerable<AlignmentLine> VerticalLines
        {
            get { return VerticalLineArray.Skip(0); }
        }

        public ElementAlignments([CanBeNull] IEnumerable<AlignmentLine> horizontalLines, [CanBeNull] IEnumerable<AlignmentLine> verticalLines)
        {
            if (horizontalLines == null)
                horizontalLines = Enumerable.Empty<AlignmentLine>();

            if (verticalLines == null)
                verticalLines = Enumerable.Empty<AlignmentLine>();

            // An array argument is kept as it is, not copied, so the caller and this object share
            // it. Any other sequence, including a lazy Where, is materialized once here.
            HorizontalLineArray = horizontalLines as AlignmentLine[] ?? horizontalLines.ToArray();
            // This changes the caller's line objects. A line passed in both lists ends up
            // Vertical, because the vertical loop runs last.
            foreach (var horizontalLine in HorizontalLineArray)
                horizontalLine.Orientation = System.Windows.Controls.Orientation.Horizontal;

            VerticalLineArray = verticalLines as AlignmentLine[] ?? verticalLines.ToArray();
            foreach (var verticalLine in VerticalLineArray)
                verticalLine.Orientation = System.Windows.Controls.Orientation.Vertical;
        }

        public override string ToString()
        {
            return string.Format("水平对齐线 {0} 条, 垂直对齐线 {1} 条", HorizontalLineArray.Length, VerticalLineArray.Length);
        }

        /// <exception cref="ArgumentException">The <paramref name="type"/> cannot be any other <see cref="AlignmentLineType"/> value besides defined values.</exception>
        public ElementAlignments Filter(AlignmentLineType type)
        {
            switch (type)
            {
                case AlignmentLineType.Default:
                    // Returns a new object that shares the same two arrays.
                    return new ElementAlignments(HorizontalLineArray, VerticalLineArray);
                case AlignmentLineType.Boundary:
                    // These sets differ from Matches. For every kind except Default, lines typed
                    // Default are dropped. Center keeps no Grid lines, and Grid keeps GridBoundary
                    // and GridCenter but not Grid itself.
                    return new ElementAlignments(
                        HorizontalLineArray.Where(x => x.Type == AlignmentLineType.Boundary || x.Type == AlignmentLineType.Grid || x.Type == AlignmentLineType.GridBoundary),
                        VerticalLineArray.Where(x => x.Type == AlignmentLineType.Boundary || x.Type == AlignmentLineType.Grid || x.Type == AlignmentLineType.GridBoundary));
                case AlignmentLineType.Center:
                    return new ElementAlignments(
                        HorizontalLineArray.Where(x => x.Type == AlignmentLineType.Center || x.Type == AlignmentLineType.GridCenter),
                        VerticalLineArray.Where(x => x.Type == AlignmentLineType.Center || x.Type == AlignmentLineType.GridCenter));
                case AlignmentLineType.Grid:
                    return new ElementAlignments(
                        HorizontalLineArray.Where(x => x.Type == AlignmentLineType.GridBoundary || x.Type == AlignmentLineType.GridCenter),
                        VerticalLineArray.Where(x => x.Type == AlignmentLineType.GridBoundary || x.Type == AlignmentLineType.GridCenter));
                case AlignmentLineType.GridBoundary:
                    return new ElementAlignments(
                        HorizontalLineArray.Where(x => x.Type == AlignmentLineType.GridBoundary),
                        VerticalLineArray.Where(x => x.Type == AlignmentLineType.GridBoundary));
                case AlignmentLineType.GridCenter:
                    return new ElementAlignments(
                        HorizontalLineArray.Where(x => x.Type == AlignmentLineType.GridCenter),
                        VerticalLineArray.Where(x => x.Type == AlignmentLineType.GridCenter));
                default:
                    throw new ArgumentException("AlignmentLineType cannot be any other value.");
            }
        }
    }
}
