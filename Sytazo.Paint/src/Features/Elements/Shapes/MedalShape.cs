/*
 * Draws a medal from the stream geometries supplied by ShapeFromStream, filling some with the
 * shape's Fill and shading others with a dark or light brush. It also places the text editor at
 * fixed proportions of the shape's size.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 奖牌 / 奖章形状。
/// </summary>
internal class MedalShape : ShapeFromStream
{
    /// <summary>
    /// Both brushes are looked up through BrushCreator.GetOrCreate on each access.
    /// </summary>
    private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");

    private static SolidColorBrush LightBrush => BrushCreator.GetOrCreate("#19FFFFFF");

    public MedalShape(ShapeType shapeType) : base(shapeType)
    {
    }

    protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
    {
        // The text width and bottom margin are fixed fractions of the shape's width and height, so
        // the text area scales with the medal.
        return new TextEditorLocationInfoSetResult()
        {
            Width = 0.8571428571428571 * size.Width,
            Margin = new Thickness(0, 0, 0, 0.22448979591836735 * size.Height),
            ContainerMargin = new Thickness()
        };
    }

    /// <inheritdoc/>
    protected override void OnRender(DrawingContext drawingContext)
    {
        // The pen is refreshed before drawing; Geometries must hold at least seven entries,
        // indices 0 to 6.
        RefreshPen(DefaultPen);
        drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
        drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[3]);
        drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[4]);
        // When the fill counts as no color, the shading layers are drawn transparent, so only
        // their outlines appear.
        var darkBrush = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
        var lightBrush = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : LightBrush;
        // 浅色和深色部分进行着色；其它部分保持默认的填充设置
        drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[1]);
        drawingContext.DrawGeometry(lightBrush, DefaultPen, Geometries[2]);
        drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[5]);
        drawingContext.DrawGeometry(darkBrush, DefaultPen, Geometries[6]);
    }
}
