/*
 * Draws the halo effect for a run of text characters or its underline. The shape is filled with
 * the halo color, and a blurred drop shadow of that same color, with zero depth, is attached to
 * the visual. This spreads a glow evenly around the shape. HaloWeight sets the glow's blur radius
 * and HaloOpacity its strength.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal class HaloDrawer : DrawerBase
{
    internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
    {
        // The effect args must be HaloEffectArgs. Any other value, including null, throws.
        if (EffectArgs is not HaloEffectArgs haloArgs) throw new ArgumentNullException();
        var drawingContext = DrawingVisual!.RenderOpen();
        var brush = new SolidColorBrush(haloArgs.HaloColor);

        switch (drawType)
        {
            case DrawType.TextChar:
                // If even one character lacks glyph data, the whole run falls back to the combined
                // geometry. Otherwise the characters are drawn from their glyph data with the halo
                // brush.
                if (TextCharVisuals.Any(visual => visual.GlyphData == null))
                {
                    var geometryGroup = GetGeometryGroup();
                    drawingContext.DrawGeometry(brush, null, geometryGroup);
                }
                else
                {
                    drawingContext.DrawingTextCharVisuals(TextCharVisuals, brush);
                }

                break;

            case DrawType.Underline:
                DrawUnderline(haloArgs, drawingContext);
                break;
        }

        drawingContext.Close();
        // ShadowDepth 0 places the shadow directly under the shape, so the Direction of 315 causes
        // no visible offset and the blur radiates evenly on all sides.
        DrawingVisual.Effect = new DropShadowEffect
        {
            BlurRadius = haloArgs.HaloWeight,
            Opacity = haloArgs.HaloOpacity,
            Color = haloArgs.HaloColor,
            Direction = 315,
            ShadowDepth = 0,
            RenderingBias = RenderingBias.Performance
        };

#pragma warning disable 618
        DrawingVisual.Opacity = haloArgs.Opacity;
#pragma warning restore 618
    }

    private void DrawUnderline(HaloEffectArgs haloArgs, DrawingContext drawingContext)
    {
        var (start, end) = GetUnderlinePoint();
        // The overall opacity is applied once, through the visual's Opacity set in DrawEffect.
        var brush = new SolidColorBrush(haloArgs.HaloColor);

        // The pen width is just the underline height, and no frame or halo thickness is added.
        drawingContext.DrawLine(new Pen(brush,
            UnderlineRenderData.UnderlineBounds.Height)
        {
            LineJoin = PenLineJoin.Round
        }, start, end);
    }
}
