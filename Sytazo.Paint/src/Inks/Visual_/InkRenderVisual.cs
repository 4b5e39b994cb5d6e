/*
 * Hands back the drying visuals held by a render info's stroke visual list; the argument is
 * annotated as not null.
 */
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using static Sytazo.Paint.Inks.Ink;

namespace Sytazo.Paint.Inks.Visual_;

internal static class InkRenderVisual
{
    public static List<DrawingVisual> GetInkRenderDryingDrawVisual([NotNull] DynamicRenderer.InkRenderInfo inkRender)
    {
        return inkRender.StrokeVisualList.GetDryingDrawVisual();
    }
}
