/*
 * Implements the alignment engine interface so that nothing aligns or is drawn. Every Align
 * returns one shared unaligned result with zero offsets, bounds come back as an empty rectangle at
 * the origin, and the remaining members do nothing.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public class EmptyAlignmentEngine : IAlignmentEngine
    {
        private static readonly Rect EmptyBounds = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Because every Align call returns this one instance, an apply method set on it through
        /// SetApplyMethod is seen by all later callers.
        /// </summary>
        private static readonly AlignResult EmptyAlignResult = new AlignResult(new SingleAlignResult(), new SingleAlignResult());

        AlignResult IAlignmentEngine.Align(Rect bounds, Point point) => EmptyAlignResult;

        AlignResult IAlignmentEngine.Align(Rect bounds) => EmptyAlignResult;

        AlignResult IAlignmentEngine.Align(params Rect[] boundsArray) => EmptyAlignResult;

        void IAlignmentEngine.Clear() { }

        void IAlignmentEngine.Draw(Rect bounds) { }

        void IAlignmentEngine.Draw(params Rect[] boundsArray) { }

        void IAlignmentEngine.Draw(Rect bounds, Point point, bool mergeBoundsEdgeOverPoint) { }

        void IAlignmentEngine.DrawAlignResult(AlignResult result) { }

        Rect IAlignmentEngine.GetAlignmentBounds(IEnumerable<Element> elements) => EmptyBounds;

        void IAlignmentEngine.Prepare(Slide slide, IEnumerable<Element> staticElements, IEnumerable<Element> operatingElements) { }
    }
}
