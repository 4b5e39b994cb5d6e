/*
 * Visual that paints one WPF ink stroke as a filled geometry, or hands drawing to a subclass once
 * that subclass turns on custom redraw.
 */
using System.Windows.Input;
using System.Windows.Media;
using static Sytazo.Paint.Inks.Ink;
using Sytazo.Internal.Ink;
using InkDrawingAttributes = System.Windows.Ink.DrawingAttributes;
using InkStroke = System.Windows.Ink.Stroke;

namespace Sytazo.Paint.Inks.Visual_;

public class StrokeVisual : DrawingVisual
{
    private InkStroke? stroke;
    private bool shouldUseCustomRedraw;
    private readonly SolidColorBrush brush;
    private readonly InkDrawingAttributes drawingAttributes;

    public StrokeVisual(SolidColorBrush brush, InkDrawingAttributes drawingAttributes)
    {
        this.brush = brush;
        this.drawingAttributes = drawingAttributes;
    }

    /// <summary>
    /// Builds Stroke from the points and gives it the same attributes object that the visual itself
    /// uses.
    /// </summary>
    public StrokeVisual(SolidColorBrush brush, InkDrawingAttributes drawingAttributes, StylusPointCollection stylusPointCollection)
        : this(brush, drawingAttributes)
    {
        Stroke = new(stylusPointCollection)
        {
            DrawingAttributes = drawingAttributes
        };
    }

    public InkStroke? Stroke
    {
        get => stroke;
        set => stroke = value;
    }

    /// <summary>
    /// Geometry uses the drawingAttributes field, not Stroke.DrawingAttributes. A Stroke assigned
    /// later with other attributes still renders with the field's attributes.
    /// </summary>
    public void Redraw()
    {
        if (ShouldUseCustomRedraw)
        {
            CustomRedraw();
            return;
        }

        using var drawingContext = RenderOpen();
        StrokeRenderer.CalcGeometryAndBounds(StrokeNodeIterator.GetIterator(Stroke, drawingAttributes),
            drawingAttributes, includeTiming: false, out var geometry, out var rect);
        drawingContext.DrawGeometry(brush, null, geometry);
    }

    /// <summary>
    /// The base version draws nothing and never calls RenderOpen. A subclass that sets the flag
    /// without overriding this keeps its previous content.
    /// </summary>
    protected virtual void CustomRedraw()
    {
    }

    protected bool ShouldUseCustomRedraw
    {
        get => shouldUseCustomRedraw;
        set => shouldUseCustomRedraw = value;
    }
}
