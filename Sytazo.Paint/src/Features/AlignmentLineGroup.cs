/*
 * Splits a set of alignment lines into a horizontal list and a vertical list, and sorts each list
 * once with the lines' default ordering at construction. Aligners then scan these lists on every
 * Align call without rebuilding them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Sytazo.Paint.Features
{
    // 群组化的对齐线，内部包含的所有线段已经进行了排序，可以加快后续对齐处理的速度
    public class AlignmentLineGroup
    {
        private readonly List<AlignmentLine> _horizontalLines;
        private readonly List<AlignmentLine> _verticalLines;

        /// <summary>
        /// Skip(0) hands out an enumerable over the list rather than the List itself, so callers
        /// cannot add to or reorder the sorted contents.
        /// </summary>
        public IEnumerable<AlignmentLine> HorizontalLines => _horizontalLines.Skip(0);

        public IEnumerable<AlignmentLine> VerticalLines => _verticalLines.Skip(0);

        public AlignmentLineGroup(IEnumerable<AlignmentLine> lines)
        {
            _horizontalLines = new List<AlignmentLine>();
            _verticalLines = new List<AlignmentLine>();

            foreach (var line in lines)
            {
                if (line.Orientation == Orientation.Horizontal)
                {
                    _horizontalLines.Add(line);
                }
                else if (line.Orientation == Orientation.Vertical)
                {
                    _verticalLines.Add(line);
                }
            }

            _horizontalLines.Sort();
            _verticalLines.Sort();
        }
    }
}
