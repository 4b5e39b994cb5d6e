/*
 * Visual that repaints a stroke tip from the given stylus points. It fills the outline computed
 * from its drawing attributes with its brush and no pen.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using static Sytazo.Paint.Inks.Ink;
using Sytazo.Internal.Ink;
using InkDrawingAttributes = System.Windows.Ink.DrawingAttributes;

namespace Sytazo.Paint.Inks.Visual_;

public class StrokeTipVisual : DrawingVisual, IStrokeTipVisual
{
    private readonly SolidColorBrush brush;
    private readonly InkDrawingAttributes drawingAttributes;

    public StrokeTipVisual(SolidColorBrush brush, InkDrawingAttributes drawingAttributes)
    {
        this.brush = brush;
        this.drawingAttributes = drawingAttributes;
    }

    public void Redraw(StylusPointCollection stylusPoints)
    {
        StrokeRenderer.CalcGeometryAndBounds(StrokeNodeIterator.GetIterator(stylusPoints, drawingAttributes),
            drawingAttributes, includeTiming: false, out var geometry, out var rect);
        // RenderOpen discards the previous content, so each Redraw shows only the latest points.
        using var drawingContext = RenderOpen();

        drawingContext.DrawGeometry(brush, null, geometry);
    }
}
