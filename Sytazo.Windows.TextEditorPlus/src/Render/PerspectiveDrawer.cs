/*
 * Draws the perspective effect, a slanted and flattened copy of the text. The glyph geometry is
 * skewed and then scaled by a matrix chosen by the arranging type. It is filled with the
 * perspective brush, blurred with a Gaussian blur, and its opacity is the product of the
 * perspective opacity and the effect opacity.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal class PerspectiveDrawer : DrawerBase
{
    internal override void DrawEffect(DrawType drawType = DrawType.TextChar)
    {
        // The effect args must be PerspectiveEffectArgs. Any other value, including null, throws.
        if (EffectArgs is not PerspectiveEffectArgs perspectiveArgs) throw new ArgumentNullException();

        var gg = GetGeometryGroup();
        // The bounds are read before any transform is set, so each anchor point is a corner of the
        // untransformed text.
        var bound = gg.Bounds;

        Matrix skewMatrix;
        Matrix scaleMatrix;
        // For arranging types other than the ones tested here, no transform is set and the
        // geometry is drawn unchanged.
        if (ArrangingType == ArrangingType.Horizontal)
        {
            // For horizontal text, the angle slants the glyphs along X about the bottom-right
            // corner, which stays fixed.
            skewMatrix = new SkewTransform(perspectiveArgs.PerspectiveAngle, 0, bound.BottomRight.X,
                bound.BottomRight.Y).Value;
            var perspectiveDepth = perspectiveArgs.PerspectiveDepth;
            // An angle beyond ±180 flips the depth sign. For example, angle 200 with depth 0.5
            // gives a scale of -0.5, which mirrors the shape across the bottom edge.
            if (Math.Abs(perspectiveArgs.PerspectiveAngle) > 180)
            {
                perspectiveDepth = -perspectiveDepth;
            }

            scaleMatrix = new ScaleTransform(1, perspectiveDepth, bound.BottomRight.X, bound.BottomRight.Y).Value;
            // With the Matrix product, the skew is applied first and the scale second. Angle 30
            // and depth 0.5 slant the text by 30° and halve its height toward the bottom edge.
            gg.Transform = new MatrixTransform(skewMatrix * scaleMatrix);
        }
        else if (ArrangingType == ArrangingType.Vertical || ArrangingType == ArrangingType.Mongolian)
        {
            // For vertical and Mongolian text the roles swap: the skew runs along Y by the negated
            // angle, anchored at the top-left corner.
            skewMatrix = new SkewTransform(0, -perspectiveArgs.PerspectiveAngle, bound.TopLeft.X, bound.TopLeft.Y).Value;
            var perspectiveDepth = perspectiveArgs.PerspectiveDepth;
            if (Math.Abs(perspectiveArgs.PerspectiveAngle) > 180)
            {
                perspectiveDepth = -perspectiveDepth;
            }

            // The depth here scales the width about the left edge, not the height.
            scaleMatrix = new ScaleTransform(perspectiveDepth, 1, bound.TopLeft.X, bound.TopLeft.Y).Value;
            gg.Transform = new MatrixTransform(skewMatrix * scaleMatrix);
        }

        var result = DrawingVisual!.RenderOpen();

        switch (drawType)
        {
            case DrawType.TextChar:
                result.DrawGeometry(perspectiveArgs.PerspectiveBrush, null, gg);
                break;

            case DrawType.Underline:
                DrawUnderline(perspectiveArgs, gg, result);
                break;
        }

        result.Close();

        // PerspectiveBlur becomes the Gaussian blur radius, and it softens the whole visual,
        // underline included.
        DrawingVisual.Effect = new BlurEffect
        {
            Radius = perspectiveArgs.PerspectiveBlur,
            KernelType = KernelType.Gaussian,
            RenderingBias = RenderingBias.Performance
        };

#pragma warning disable 618
        DrawingVisual.Opacity = perspectiveArgs.PerspectiveOpacity * perspectiveArgs.Opacity;
#pragma warning restore 618
    }

    private void DrawUnderline(PerspectiveEffectArgs perspectiveArgs, GeometryGroup gg,
        DrawingContext drawingContext)
    {
        HandlerUnderline(perspectiveArgs, gg, drawingContext);
    }

    private void HandlerUnderline(PerspectiveEffectArgs perspectiveArgs, GeometryGroup gg,
        DrawingContext drawingContext)
    {
        var (start, end) = GetUnderlinePoint();
        // The underline is drawn between the underline points, with the perspective brush and the
        // underline's own height and dash style.
        drawingContext.DrawLine(new Pen(perspectiveArgs.PerspectiveBrush,
            UnderlineRenderData.UnderlineBounds.Height)
        {
            DashStyle = UnderlineRenderData.DashStyle
        }, start, end);
    }
}
