/*
 * Snaps element edges to the slide's four borders, using the bounds aligner's edge matching
 * against lines along the slide's top, bottom, left and right.
 */
using System.Collections.Generic;
using System.Windows;

using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    public class SlideGridAligner : PositionAligner
    {
        /// <summary>
        /// The lines span the whole slide from the origin; a zero-sized slide throws in the
        /// AlignmentLine constructor.
        /// </summary>
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            var rect = new Rect(0, 0, slide.ActualWidth, slide.ActualHeight);
            return new AlignmentLineGroup(new[] {
                new AlignmentLine(new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top)), 
                new AlignmentLine(new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom)),
                new AlignmentLine(new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom)),
                new AlignmentLine(new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom)),
            });
        }

        public override AlignResult Align(Rect bounds)
        {
            return ElementBoundsAligner.Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
