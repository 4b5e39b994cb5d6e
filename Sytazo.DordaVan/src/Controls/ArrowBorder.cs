/*
 * Lays out one child inside a rounded box and draws a triangular arrow sticking out of one side.
 * ArrowBand reserves a strip ArrowHeight thick on the side ArrowOriention picks. MeasureOverride
 * adds that strip to the child's desired size. ArrangeOverride and OnRender call Body to get the
 * rectangle left once the strip is removed. OnRender joins the box and the triangle into one
 * geometry, fills it, and strokes it, placing the tip by ArrowRelativeOffset from the left or top
 * edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.DordaVan.Controls;

/// <summary>
/// The side an <see cref="ArrowBorder"/>'s arrow is on, and so the way it points.
/// </summary>
public enum ArrowOriention
{
    Up,
    Down,
    Left,
    Right,
}

/// <summary>
/// The edge <see cref="ArrowBorder.ArrowRelativeOffset"/> is measured from.
/// </summary>
public enum ArrowAlignment
{
    /// <summary>From the left edge (arrow up or down) or the top edge (arrow left or right).</summary>
    Left,
}

/// <summary>
/// A rounded box with an arrow on one side that points at what it belongs to, as in a popup beside its target.
/// The arrow's tip sits <see cref="ArrowRelativeOffset"/> along its side.
/// </summary>
public class ArrowBorder : Decorator
{
    public static readonly DependencyProperty BackgroundProperty = Panel.BackgroundProperty.AddOwner(typeof(ArrowBorder),
        new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// A null brush, the default, draws the shape without an outline.
    /// </summary>
    public static readonly DependencyProperty BorderBrushProperty = Border.BorderBrushProperty.AddOwner(typeof(ArrowBorder),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// A change only redraws, because the base width does not alter the band reserved for the
    /// arrow.
    /// </summary>
    public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register(nameof(ArrowWidth), typeof(double),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Affects measure because it sets the thickness of the band added around the child.
    /// </summary>
    public static readonly DependencyProperty ArrowHeightProperty = DependencyProperty.Register(nameof(ArrowHeight), typeof(double),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Affects measure because it moves the band to another side.
    /// </summary>
    public static readonly DependencyProperty ArrowOrientionProperty = DependencyProperty.Register(nameof(ArrowOriention), typeof(ArrowOriention),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(ArrowOriention.Up, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty ArrowAlignmentProperty = DependencyProperty.Register(nameof(ArrowAlignment), typeof(ArrowAlignment),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(ArrowAlignment.Left, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ArrowRelativeOffsetProperty = DependencyProperty.Register(nameof(ArrowRelativeOffset), typeof(double),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Used as both the X and the Y radius of the body's corners.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(double),
        typeof(ArrowBorder), new FrameworkPropertyMetadata(4.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public Brush Background
    {
        get => (Brush)GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    public Brush BorderBrush
    {
        get => (Brush)GetValue(BorderBrushProperty);
        set => SetValue(BorderBrushProperty, value);
    }

    /// <summary>The width of the arrow's base.</summary>
    public double ArrowWidth
    {
        get => (double)GetValue(ArrowWidthProperty);
        set => SetValue(ArrowWidthProperty, value);
    }

    /// <summary>How far the arrow sticks out of the box.</summary>
    public double ArrowHeight
    {
        get => (double)GetValue(ArrowHeightProperty);
        set => SetValue(ArrowHeightProperty, value);
    }

    public ArrowOriention ArrowOriention
    {
        get => (ArrowOriention)GetValue(ArrowOrientionProperty);
        set => SetValue(ArrowOrientionProperty, value);
    }

    public ArrowAlignment ArrowAlignment
    {
        get => (ArrowAlignment)GetValue(ArrowAlignmentProperty);
        set => SetValue(ArrowAlignmentProperty, value);
    }

    /// <summary>Where the arrow's tip is along its side, from the edge <see cref="ArrowAlignment"/> names.</summary>
    public double ArrowRelativeOffset
    {
        get => (double)GetValue(ArrowRelativeOffsetProperty);
        set => SetValue(ArrowRelativeOffsetProperty, value);
    }

    public double CornerRadius
    {
        get => (double)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    protected override Size MeasureOverride(Size constraint)
    {
        var band = ArrowBand();
        var child = Child;
        if (child is null)
        {
            // With no child, the desired size is just the band; for example, Up with ArrowHeight 8
            // gives 0×8.
            return new Size(band.Left + band.Right, band.Top + band.Bottom);
        }

        // For a 200×100 constraint and an Up arrow of height 8, the child is offered 200×92, and a
        // child desiring 120×40 yields 120×48. Math.Max keeps the offered space from going
        // negative when the constraint is smaller than the band.
        child.Measure(new Size(Math.Max(0, constraint.Width - band.Left - band.Right), Math.Max(0, constraint.Height - band.Top - band.Bottom)));
        return new Size(child.DesiredSize.Width + band.Left + band.Right, child.DesiredSize.Height + band.Top + band.Bottom);
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        // The child gets only the body; for example, Rect(0, 8, 120, 40) for a 120×48 size with an
        // 8-high Up arrow.
        Child?.Arrange(Body(arrangeSize));
        return arrangeSize;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var body = Body(RenderSize);
        // The offset is used as given, measured from the control's left edge for Up and Down or
        // from its top edge for Left and Right.
        var offset = ArrowRelativeOffset;
        var half = ArrowWidth / 2;
        // The tip sits on the control's outer edge and the base on the body's edge, so Up with
        // offset 16 and width 16 gives a tip at (16, 0) and a base from (8, 8) to (24, 8).
        var (tip, left, right) = ArrowOriention switch
        {
            ArrowOriention.Up => (new Point(offset, 0), new Point(offset - half, body.Top), new Point(offset + half, body.Top)),
            ArrowOriention.Down => (new Point(offset, RenderSize.Height), new Point(offset - half, body.Bottom), new Point(offset + half, body.Bottom)),
            ArrowOriention.Left => (new Point(0, offset), new Point(body.Left, offset - half), new Point(body.Left, offset + half)),
            _ => (new Point(RenderSize.Width, offset), new Point(body.Right, offset - half), new Point(body.Right, offset + half)),
        };
        var arrow = new PathGeometry(new[] { new PathFigure(tip, new[] { new PolyLineSegment(new[] { left, right }, true) }, true) });
        // Union merges the triangle into the rounded rectangle, so the 1-wide pen strokes one
        // outline and draws no line across the arrow's base.
        var shape = new CombinedGeometry(GeometryCombineMode.Union, new RectangleGeometry(body, CornerRadius, CornerRadius), arrow);
        drawingContext.DrawGeometry(Background, BorderBrush is null ? null : new Pen(BorderBrush, 1), shape);
    }

    private Thickness ArrowBand()
    {
        var height = ArrowHeight;
        // Right falls to the discard arm, which reserves the strip on the right.
        return ArrowOriention switch
        {
            ArrowOriention.Up => new Thickness(0, height, 0, 0),
            ArrowOriention.Down => new Thickness(0, 0, 0, height),
            ArrowOriention.Left => new Thickness(height, 0, 0, 0),
            _ => new Thickness(0, 0, height, 0),
        };
    }

    private Rect Body(Size size)
    {
        var band = ArrowBand();
        // Clamped at 0 so that a size smaller than the band still yields a valid Rect.
        return new Rect(band.Left, band.Top, Math.Max(0, size.Width - band.Left - band.Right), Math.Max(0, size.Height - band.Top - band.Bottom));
    }
}
