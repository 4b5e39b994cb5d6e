/*
 * Supplies the four slide borders as the fixed group for the PositionAligner prepare step.
 * Matching bounds against them is left to ElementBoundsAligner.Align with the current threshold.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    ///     画布边框对齐处理。
    /// </summary>
    public class SlideGridAligner : PositionAligner
    {
        /// <inheritdoc />
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide,
            IEnumerable<Element> leftElements)
        {
            // The far borders sit at the converted slide size truncated to int.
            var width = (int) PreciseFactory.Convert(slide.ActualWidth);
            var height = (int) PreciseFactory.Convert(slide.ActualHeight);

            // The lines are listed top, bottom, left, right. AlignmentLineGroup splits them by
            // orientation and sorts each list, so the scan order comes from that sort rather than
            // from this array.
            var alignmentLines = new[]
            {
                new AlignmentLine(PreciseFactory.Create(0, 0), PreciseFactory.Create(width, 0)),
                new AlignmentLine(PreciseFactory.Create(0, height), PreciseFactory.Create(width, height)),
                new AlignmentLine(PreciseFactory.Create(0, 0), PreciseFactory.Create(0, height)),
                new AlignmentLine(PreciseFactory.Create(width, 0), PreciseFactory.Create(width, height))
            };

            return new AlignmentLineGroup(alignmentLines);
        }

        /// <inheritdoc />
        public override AlignResult Align(Rect bounds)
        {
            return ElementBoundsAligner.Align(AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
