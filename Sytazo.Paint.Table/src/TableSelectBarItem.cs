/*
 * Draws one filled rounded rectangle whose brush shows the item's selection and mouse-hover state.
 * The outline is cached as a geometry and rebuilt when the corner radius or the size changes, so
 * OnRender only picks a brush and draws the cached shape. Selection, hover and geometry changes
 * each call InvalidateVisual so the new state appears.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Table;

internal class TableSelectBarItem : FrameworkElement
{
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Setting the same value returns early and skips a redraw.
            if (_isSelected == value) return;
            _isSelected = value;
            InvalidateVisual();
        }
    }

    public CornerRadius Radius
    {
        get => _radius;
        set
        {
            if (_radius.Equals(value)) return;
            _radius = value;
            // The geometry is rebuilt here, not in OnRender, so each render reuses the cached
            // shape.
            _itemGeometry = GetItemGeometry(value);
            InvalidateVisual();
        }
    }

    private bool _isSelected;
    private CornerRadius _radius = new CornerRadius(0);
    private Geometry? _itemGeometry;

    public TableSelectBarItem()
    {
        // IsMouseOver flips on enter and leave, so a redraw is needed to swap between hover and
        // non-hover brushes.
        MouseEnter += (s, e) =>
        {
            InvalidateVisual();
        };

        MouseLeave += (s, e) =>
        {
            InvalidateVisual();
        };

        SizeChanged += (s, e) =>
        {
            _itemGeometry = GetItemGeometry(Radius);
            InvalidateVisual();
        };
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // Covers a render that happens before either the Radius setter or SizeChanged has built
        // the geometry.
        if (_itemGeometry == null) _itemGeometry = GetItemGeometry(Radius);

        Brush? fill = NormalFill;
        // Selection picks the brush family and hover picks the variant, so the four state
        // combinations map to the four fill brushes.
        if (IsSelected) fill = IsMouseOver ? SelectedHoverFill : SelectedFill;
        else if (IsMouseOver) fill = HoverFill;

        drawingContext.DrawGeometry(fill, null, _itemGeometry);
    }

    /// <summary>
    /// Traces four clockwise quarter arcs joined by straight edges, using Width and Height. With
    /// Width 100, Height 20 and all radii 4, it goes (0,4), arc to (4,0), line to (96,0), arc to
    /// (100,4), line to (100,16), arc to (96,20), line to (4,20), then arc to (0,16).
    /// </summary>
    private Geometry GetItemGeometry(CornerRadius radius)
    {
        var streamGeometry = new StreamGeometry();
        using (var context = streamGeometry.Open())
        {
            // The figure is filled and closed, so the final edge from (0, Height - BottomLeft)
            // back to this start point forms the left side.
            context.BeginFigure(new Point(0, radius.TopLeft), true, true);
            context.ArcTo(new Point(radius.TopLeft, 0), new Size(radius.TopLeft, radius.TopLeft), 0, false,
                SweepDirection.Clockwise, true, true);
            context.LineTo(new Point(Width - radius.TopRight, 0), true, true);
            context.ArcTo(new Point(Width, radius.TopRight), new Size(radius.TopRight, radius.TopRight), 0, false,
                SweepDirection.Clockwise, true, true);
            context.LineTo(new Point(Width, Height - radius.BottomRight), true, true);
            context.ArcTo(new Point(Width - radius.BottomRight, Height),
                new Size(radius.BottomRight, radius.BottomRight), 0, false, SweepDirection.Clockwise, true, true);
            context.LineTo(new Point(radius.BottomLeft, Height), true, true);
            context.ArcTo(new Point(0, Height - radius.BottomLeft), new Size(radius.BottomLeft, radius.BottomLeft), 0,
                false, SweepDirection.Clockwise, true, true);
        }

        return streamGeometry;
    }


    /// <summary>
    /// These brushes default to null and register no metadata flags, so changing one does not
    /// redraw by itself; it shows on the next invalidation.
    /// </summary>
    public static readonly DependencyProperty NormalFillProperty =
        DependencyProperty.Register(nameof(NormalFill), typeof(Brush), typeof(TableSelectBarItem),
            new PropertyMetadata(null));

    public static readonly DependencyProperty HoverFillProperty =
        DependencyProperty.Register(nameof(HoverFill), typeof(Brush), typeof(TableSelectBarItem),
            new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedFillProperty =
        DependencyProperty.Register(nameof(SelectedFill), typeof(Brush), typeof(TableSelectBarItem),
            new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedHoverFillProperty =
        DependencyProperty.Register(nameof(SelectedHoverFill), typeof(Brush), typeof(TableSelectBarItem),
            new PropertyMetadata(null));

    public Brush NormalFill
    {
        get => (Brush)GetValue(NormalFillProperty);
        set => SetValue(NormalFillProperty, value);
    }

    public Brush HoverFill
    {
        get => (Brush)GetValue(HoverFillProperty);
        set => SetValue(HoverFillProperty, value);
    }

    public Brush SelectedFill
    {
        get => (Brush)GetValue(SelectedFillProperty);
        set => SetValue(SelectedFillProperty, value);
    }

    public Brush SelectedHoverFill
    {
        get => (Brush)GetValue(SelectedHoverFillProperty);
        set => SetValue(SelectedHoverFillProperty, value);
    }
}
