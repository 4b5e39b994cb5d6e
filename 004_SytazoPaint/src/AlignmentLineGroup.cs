/*
 * Splits alignment lines by orientation into two sorted lists and exposes each list as an
 * enumerable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    /// <summary>
    /// 辅助线组，为一系列辅助线数据的组汇总。
    /// </summary>
    public class AlignmentLineGroup
    {
        private readonly List<AlignmentLine> _horizontalLines;
        private readonly List<AlignmentLine> _verticalLines;

        /// <summary>
        /// Skip(0) hands out a LINQ wrapper rather than the List itself, so callers cannot cast
        /// back to the List and modify it.
        /// </summary>
        public IEnumerable<AlignmentLine> HorizontalLines => this._horizontalLines.Skip(0);

        public IEnumerable<AlignmentLine> VerticalLines => this._verticalLines.Skip(0);

        public AlignmentLineGroup(IEnumerable<AlignmentLine> lines)
        {
            // The lines sequence is enumerated once per orientation, and each list is then sorted
            // by AlignmentLine's own ordering.
            this._horizontalLines = new List<AlignmentLine>(lines.Where(x => x.Orientation == Orientation.Horizontal));
            this._horizontalLines.Sort();
            this._verticalLines = new List<AlignmentLine>(lines.Where(x => x.Orientation == Orientation.Vertical));
            this._verticalLines.Sort();
        }
    }
}
