using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// Finds where a 3D visual is shown and how its points reach the screen.
/// </summary>
public static class Visual3DHelper
{
    /// <summary>
    /// The visual that hosts the 3D scene the visual is in, or null when it is in none.
    /// </summary>
    public static Viewport3DVisual GetViewport3DVisual(Visual3D visual)
    {
        DependencyObject current = visual;
        while (current is Visual3D)
        {
            current = VisualTreeHelper.GetParent(current);
        }

        return current as Viewport3DVisual;
    }

    public static Viewport3D GetViewport3D(Visual3D visual) =>
        GetViewport3DVisual(visual) is { } viewportVisual ? VisualTreeHelper.GetParent(viewportVisual) as Viewport3D : null;

    /// <summary>
    /// The visual's own transform followed by those of its 3D parents: local to world coordinates.
    /// </summary>
    public static Matrix3D GetWorldTransform(Visual3D visual)
    {
        var matrix = Matrix3D.Identity;
        DependencyObject current = visual;
        while (current is Visual3D visual3D)
        {
            if (visual3D.Transform != null)
            {
                matrix.Append(visual3D.Transform.Value);
            }

            current = VisualTreeHelper.GetParent(current);
        }

        return matrix;
    }

    /// <summary>
    /// Local coordinates to screen pixels of the viewport, with the depth in Z (0 near, 1 far).
    /// Outside a viewport it is <see cref="MathHelper.ZeroMatrix"/>, which has no inverse.
    /// </summary>
    public static Matrix3D GetVisualToScreenTransform(Visual3D visual)
    {
        var viewportVisual = GetViewport3DVisual(visual);
        if (viewportVisual == null)
        {
            return MathHelper.ZeroMatrix;
        }

        var matrix = GetWorldTransform(visual);
        matrix.Append(Viewport3DHelper.GetWorldToScreenTransform(viewportVisual));
        return matrix;
    }
}
