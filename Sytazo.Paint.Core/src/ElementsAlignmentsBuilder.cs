/*
 * Merges reference lines from many sources so that lines at the same position on the same axis
 * become one. Each line is keyed by its position times 100, rounded, so positions less than about
 * a hundredth apart collapse. An entry keeps a rounded start and end widened to cover every merged
 * line, and a kind combined through CombineLineTypes. ToAlignments divides each key by 100, so
 * output positions are multiples of 0.01 and ranges are whole numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 用于构建元素的对齐线集合，判断一条线是否已经存在（根据<see cref="AlignmentLineType"/>）。
    /// </summary>
    public class ElementsAlignmentsBuilder
    {
        /// <summary>
        /// _xLines holds horizontal lines and _yLines vertical ones; each maps the scaled position
        /// to start, end and kind.
        /// </summary>
        private readonly Dictionary<int, Tuple<int, int, AlignmentLineType>> _xLines = new Dictionary<int, Tuple<int, int, AlignmentLineType>>();
        private readonly Dictionary<int, Tuple<int, int, AlignmentLineType>> _yLines = new Dictionary<int, Tuple<int, int, AlignmentLineType>>();

        /// <exception cref="ArgumentNullException"><paramref name="alignments" /> is null.</exception>
        public ElementsAlignmentsBuilder Union([NotNull] ElementAlignments alignments)
        {
            if (alignments == null)
                throw new ArgumentNullException("alignments");

            // Lines go into the dictionary for the list they came from, whatever each line's own
            // Orientation says.
            Union(_xLines, alignments.HorizontalLineArray);
            Union(_yLines, alignments.VerticalLineArray);
            return this;
        }

        /// <exception cref="ArgumentNullException"><paramref name="line" /> is null.</exception>
        public ElementsAlignmentsBuilder Union([NotNull] AlignmentLine line)
        {
            if (line == null)
                throw new ArgumentNullException("line");

            // A line made with the four-argument constructor and never given an orientation counts
            // as horizontal here.
            if (line.Orientation == System.Windows.Controls.Orientation.Horizontal)
                Union(_xLines, new[] { line });
            else if (line.Orientation == System.Windows.Controls.Orientation.Vertical)
                Union(_yLines, new[] { line });
            return this;
        }

        public ElementAlignments ToAlignments()
        {
            // The ElementAlignments constructor materializes this lazy query, so the result is a
            // snapshot. Its order follows the dictionary's enumeration, not position.
            var horizontalLines = from dic in _xLines
                                  select new AlignmentLine(dic.Key / 100.0,
                                      dic.Value.Item1, dic.Value.Item2,
                                      dic.Value.Item3, System.Windows.Controls.Orientation.Horizontal);

            var verticalLines = from dic in _yLines
                                select new AlignmentLine(dic.Key / 100.0,
                                    dic.Value.Item1, dic.Value.Item2,
                                    dic.Value.Item3, System.Windows.Controls.Orientation.Vertical);

            return new ElementAlignments(horizontalLines, verticalLines);
        }

        private static void Union(Dictionary<int, Tuple<int, int, AlignmentLineType>> source, IEnumerable<AlignmentLine> target)
        {
            foreach (var line in target)
            {
                // Positions 12.341 and 12.338 both scale to 1234, so the second merges into the
                // first and the output line sits at 12.34.
                var pos = (int)Math.Round(line.Position * 100);
                if (source.ContainsKey(pos))
                {
                    var sourceRange = source[pos];
                    // Merging keeps the union of the ranges; the bounds are rounded here,
                    // as a new entry rounds them.
                    source[pos] = new Tuple<int, int, AlignmentLineType>((int)Math.Min(sourceRange.Item1, Math.Round(line.RangeMin)), (int)Math.Max(sourceRange.Item2, Math.Round(line.RangeMax)), CombineLineTypes(sourceRange.Item3, line.Type));
                }
                else
                {
                    source.Add((int)Math.Round(line.Position * 100), new Tuple<int, int, AlignmentLineType>((int)Math.Round(line.RangeMin), (int)Math.Round(line.RangeMax), line.Type));
                }
            }
        }

        private static AlignmentLineType CombineLineTypes(AlignmentLineType left, AlignmentLineType right)
        {
            // Default absorbs every kind, and equal kinds stay as they are. Plain Boundary with
            // plain Center, or a plain kind with the opposite grid kind, become Default, which
            // Matches accepts for any request. A plain kind with its own grid kind keeps the plain
            // kind. Every other pair, such as GridBoundary with GridCenter, or Grid with Boundary,
            // becomes Grid.
            if (left == AlignmentLineType.Default || right == AlignmentLineType.Default)
                return AlignmentLineType.Default;
            if (left == right)
                return left;
            if ((left == AlignmentLineType.Center && right == AlignmentLineType.Boundary) ||
                (left == AlignmentLineType.Boundary && right == AlignmentLineType.Center))
                return AlignmentLineType.Default;
            if ((left == AlignmentLineType.Boundary && right == AlignmentLineType.GridCenter) ||
                (left == AlignmentLineType.Center && right == AlignmentLineType.GridBoundary) ||
                (left == AlignmentLineType.GridCenter && right == AlignmentLineType.Boundary) ||
                (left == AlignmentLineType.GridBoundary && right == AlignmentLineType.Center))
                return AlignmentLineType.Default;
            if ((left == AlignmentLineType.Boundary && right == AlignmentLineType.GridBoundary) ||
                (left == AlignmentLineType.GridBoundary && right == AlignmentLineType.Boundary))
                return AlignmentLineType.Boundary;
            if ((left == AlignmentLineType.Center && right == AlignmentLineType.GridCenter) ||
                (left == AlignmentLineType.GridCenter && right == AlignmentLineType.Center))
                return AlignmentLineType.Center;
            return AlignmentLineType.Grid;
        }
    }
}
