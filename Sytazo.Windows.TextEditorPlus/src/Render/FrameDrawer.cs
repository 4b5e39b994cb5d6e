/*
 * Draws the frame effect for a run of text characters or for its underline into the base drawing
 * visual. The glyph geometry is stroked with the frame brush and thickness and filled transparent.
 * The visual's opacity is the effect opacity times the frame opacity.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal class FrameDrawer : DrawerBase
{
    internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
    {
        // The effect args must be FrameEffectArgs. Any other value, including null, throws.
        if (EffectArgs is not FrameEffectArgs frameArgs) throw new ArgumentNullException();
        var drawingContext = DrawingVisual!.RenderOpen();

        switch (drawType)
        {
            case DrawType.TextChar:
                var geometryGroup = GetGeometryGroup();
                // The transparent fill leaves only the round-joined outline visible around each
                // glyph.
                drawingContext.DrawGeometry(Brushes.Transparent, new Pen(frameArgs.FrameBrush, frameArgs.FrameThinkness)
                {
                    LineJoin = PenLineJoin.Round
                }, geometryGroup);
                break;

            case DrawType.Underline:
                DrawUnderline(frameArgs, drawingContext);
                break;
        }

        drawingContext.Close();

#pragma warning disable 618
        // Two factors combine here, for example Opacity 0.8 and FrameOpacity 0.5 give 0.4.
        DrawingVisual.Opacity = frameArgs.Opacity * frameArgs.FrameOpacity;
#pragma warning restore 618
    }

    private void DrawUnderline(FrameEffectArgs frameArgs, DrawingContext drawingContext)
    {
        var (start, end) = GetUnderlinePoint();
        // The pen width is the frame thickness added to the underline height. For example,
        // thickness 2 and height 1 draw a 3-unit line.
        drawingContext.DrawLine(new Pen(frameArgs.FrameBrush,
            frameArgs.FrameThinkness + UnderlineRenderData.UnderlineBounds.Height)
        {
            LineJoin = PenLineJoin.Round
        }, start, end);
    }
}
