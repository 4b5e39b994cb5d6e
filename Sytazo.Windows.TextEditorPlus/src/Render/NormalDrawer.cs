/*
 * Draws the plain text of a run, or its underline, into the base drawing visual. The foreground
 * brush of the first character is used for the whole run. The visual's opacity comes from the
 * effect args.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal class NormalDrawer : DrawerBase
{
    internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
    {
        var drawingContext = DrawingVisual!.RenderOpen();

        switch (drawType)
        {
            case DrawType.TextChar:
                // If any character lacks glyph data, the run is drawn from the combined geometry.
                // Otherwise it is drawn from the glyph data. Both paths need at least one
                // character visual.
                if (TextCharVisuals.Any(visual => visual.GlyphData == null))
                {
                    var geometryGroup = GetGeometryGroup();
                    drawingContext.DrawGeometry(TextCharVisuals[0].Foreground, null, geometryGroup);
                }
                else
                {
                    drawingContext.DrawingTextCharVisuals(TextCharVisuals, TextCharVisuals[0].Foreground);
                }

                break;
            case DrawType.Underline:
                DrawUnderline(drawingContext);
                break;
        }

        drawingContext.Close();
#pragma warning disable 618
        // EffectArgs is not type-checked here, but it must be non-null for this line.
        DrawingVisual.Opacity = EffectArgs!.Opacity;
#pragma warning restore 618
    }

    private void DrawUnderline(DrawingContext drawingContext)
    {
        var (start, end) = GetUnderlinePoint();
        // The underline uses the first character's foreground and the underline's own dash style,
        // and its width is the underline height.
        drawingContext.DrawLine(new Pen(TextCharVisuals.First().Foreground,
            UnderlineRenderData.UnderlineBounds.Height)
        {
            DashStyle = UnderlineRenderData.DashStyle
        }, start, end);
    }
}
