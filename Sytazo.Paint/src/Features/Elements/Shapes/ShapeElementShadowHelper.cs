using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// Shadows for open lines: only the stroke casts a shadow, so the line and its arrowheads are
/// drawn with the shadow pen and no fill.
/// </summary>
internal static class ShapeElementShadowHelper
{
    public static DrawingVisual GetLineShadowDrawingVisual(CustomShadowContext context, Geometry baseGeometry,
        IList<Geometry>? additionalGeometries)
    {
        var geometry = new GeometryGroup();
        geometry.Children.Add(baseGeometry);
        foreach (var additional in additionalGeometries ?? Array.Empty<Geometry>())
        {
            geometry.Children.Add(additional);
        }

        // The shadow turns about the middle of the line's geometry, as it does about the middle of
        // the element for filled shapes.
        var bounds = geometry.Bounds;
        var center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        return ElementEffectService.CreateShadow(geometry, context.ShadowInfo, context.Rotation, center,
            context.Thickness, true, context.Opacity);
    }
}
