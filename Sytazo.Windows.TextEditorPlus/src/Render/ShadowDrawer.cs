/*
 * Draws the shadow effect of a run of text characters or its underline. The shape is filled with a
 * copy of the shadow brush, and a drop shadow is attached to the visual. The drop shadow's blur,
 * distance, direction and opacity come from the args, and its color comes from the brush. The
 * overall opacity is carried by the brush, so the visual itself stays fully opaque.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal class ShadowDrawer : DrawerBase
{
    internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
    {
        // Wrong or null args throw, and the message names the actual type or "<null>".
        if (EffectArgs is not ShadowEffectArgs shadowArgs)
            throw new ArgumentException("EffectArgs is not ShadowEffectArgs and actual is " +
                                        (EffectArgs?.GetType().FullName ?? "<null>"));
        // A missing drawing visual is logged as a warning and nothing is drawn.
        if (DrawingVisual == null)
        {
            TextTracer.Warning("[ShadowDrawer.DrawEffect] DrawingVisual is null", nameof(ShadowDrawer), nameof(DrawEffect));
            return;
        }

        var drawingContext = DrawingVisual.RenderOpen();
        // The brush, defaulting to black, is cloned and written back into the args, so the opacity
        // set below lands on a modifiable copy. Shared brushes such as Brushes.Black are frozen
        // and cannot take it.
        shadowArgs.ShadowBrush = (shadowArgs.ShadowBrush ?? Brushes.Black).Clone();
        shadowArgs.ShadowBrush.Opacity = shadowArgs.Opacity;
        switch (drawType)
        {
            case DrawType.TextChar:
                // One character without glyph data makes the whole run use the combined geometry.
                if (TextCharVisuals.Any(visual => visual.GlyphData == null))
                {
                    var geometryGroup = GetGeometryGroup();
                    drawingContext.DrawGeometry(shadowArgs.ShadowBrush, null, geometryGroup);
                }
                else
                {
                    drawingContext.DrawingTextCharVisuals(TextCharVisuals,
                        shadowArgs.ShadowBrush);
                }

                break;
            case DrawType.Underline:
                DrawUnderline(shadowArgs, drawingContext);
                break;
        }

        drawingContext.Close();

        // The shadow takes the brush's color only when the brush is a SolidColorBrush, and any
        // other brush gives Gainsboro.
        DrawingVisual.Effect = new DropShadowEffect
        {
            RenderingBias = RenderingBias.Performance,
            BlurRadius = shadowArgs.ShadowBlur,
            ShadowDepth = shadowArgs.ShadowDistance,
            Opacity = shadowArgs.ShadowOpacity,
            Direction = shadowArgs.ShadowDirection,
            Color = shadowArgs.ShadowBrush is SolidColorBrush solidColorBrush ? solidColorBrush.Color : Colors.Gainsboro
        };
#pragma warning disable 618
        // The effect opacity is already in the brush, so the visual stays at 1 and opacity is not
        // applied twice.
        DrawingVisual.Opacity = 1;
#pragma warning restore 618
    }

    private void DrawUnderline(ShadowEffectArgs shadowArgs, DrawingContext drawingContext)
    {
        var (start, end) = GetUnderlinePoint();
        drawingContext.DrawLine(new Pen(shadowArgs.ShadowBrush,
            UnderlineRenderData.UnderlineBounds.Height)
        {
            DashStyle = UnderlineRenderData.DashStyle
        }, start, end);
    }
}
