/*
 * Draws the shared eraser icon stretched to the element's explicit Width and Height when both are
 * set, and at natural size otherwise.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.Resources;

public class EraserView : FrameworkElement
{
    private readonly int visualChildrenCount;
    protected override int VisualChildrenCount => visualChildrenCount;
    protected static DrawingVisual DrawingVisual => CornerRadiusRectangleEraserViewBuilder.GetEraserDrawingVisual();
    protected override void OnRender(DrawingContext drawingContext)
    {
        var bounds = DrawingVisual.ContentBounds;

        var w = Width;
        var h = Height;

        var scale = new ScaleTransform();
        // Width and Height are NaN when unset. For example, a Width of 15 against content 30 wide
        // gives a ScaleX of 0.5.
        if (double.IsNaN(w) || double.IsNaN(h))
        {
            scale.ScaleX = 1;
            scale.ScaleY = 1;
        }
        else
        {
            scale.ScaleX = w / bounds.Width;
            scale.ScaleY = h / bounds.Height;
        }

        drawingContext.PushTransform(scale);
        drawingContext.DrawDrawing(DrawingVisual.Drawing);
        drawingContext.Pop();
    }

    /// <summary>
    /// Any index returns the same cached visual.
    /// </summary>
    protected override Visual GetVisualChild(int index) => DrawingVisual;
}
