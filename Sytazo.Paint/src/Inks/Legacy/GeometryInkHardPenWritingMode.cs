/*
 * Turns each collected stroke into a GeometryInk by computing the outline geometry of its points
 * with its drawing attributes. The outline is filled with a new solid brush in the stroke's
 * colour, and the computed bounds are discarded.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Internal.Ink;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.Legacy
{
    public class GeometryInkHardPenWritingMode : HardPenInputFromBoardWritingMode
    {
        protected override Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            StylusPointCollection points = synchronizer.StylusPointCollection;
            DrawingAttributes drawingAttributes = synchronizer.DrawingAttributes;
            StrokeRenderer.CalcGeometryAndBounds(StrokeNodeIterator.GetIterator(points, drawingAttributes), drawingAttributes, false, out var geometry, out var _);

            return new GeometryInk(geometry, new SolidColorBrush(drawingAttributes.Color));
        }
    }
}
