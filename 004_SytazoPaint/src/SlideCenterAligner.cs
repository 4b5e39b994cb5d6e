/*
 * Snaps an element's center to the slide's center. It builds one horizontal and one vertical line
 * through the middle of the slide and reuses the center aligner's matching.
 */
using System.Collections.Generic;
using System.Windows;

using Sytazo.Mathematics;

namespace Sytazo.Paint
{
    /// <summary>
    /// 使指定的元素和页面中心对齐。
    /// </summary>
    public class SlideCenterAligner : PositionAligner
    {
        protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide, IEnumerable<Element> leftElements)
        {
            // A slide with zero ActualWidth or ActualHeight gives a line two equal points, and the
            // constructor throws.
            var rect = new Rect(0, 0, slide.ActualWidth, slide.ActualHeight);
            var ct = rect.Center();
            return new AlignmentLineGroup(new[]
                {new AlignmentLine(new Point(rect.Left, ct.Y), new Point(rect.Right, ct.Y)),
                    new AlignmentLine(new Point(ct.X, rect.Top), new Point(ct.X, rect.Bottom))});
        }

        public override AlignResult Align(Rect bounds)
        {
            return ElementCenterAligner.Align(this.AlignmentLineGroup, AlignThreshold, bounds);
        }
    }
}
