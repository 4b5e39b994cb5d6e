/*
 * Reserves a band around its child, `Radius` minus `Shrink` per side and clamped at zero. It
 * paints that band with four gradients that fade toward the outer edge, plus an optional solid
 * border just inside it. Measure and arrange subtract the band from the size and place the child
 * in the inner rectangle. On load it subscribes to the window's activation events and redraws on
 * each change, using `InactiveColor` while the window is inactive; it unsubscribes on unload. The
 * styling properties are plain CLR properties, so setting them does not itself invalidate layout
 * or rendering.
 */
namespace Sytazo.Windows;

/// <summary>
/// 在子元素四周绘制渐隐阴影和一圈外边框的装饰器，常作为无边框窗口的根元素。
/// 阴影宽度为 <see cref="Radius" /> 减去 <see cref="Shrink" />，子元素排在阴影之内；
/// 所在窗口未激活时使用 <see cref="InactiveColor" />。
/// </summary>
public class ShadowBorder : System.Windows.Controls.Decorator
{
  /// <summary>
  /// Found when the element loads. It stays null outside a window, in which case `Color` is always
  /// used.
  /// </summary>
  private Window? _window;

  public ShadowBorder()
  {
    Loaded += (_, _) =>
    {
      _window = Window.GetWindow(this);
      if (_window != null)
      {
        _window.Activated += OnWindowActivationChanged;
        _window.Deactivated += OnWindowActivationChanged;
      }
    };
    Unloaded += (_, _) =>
    {
      if (_window != null)
      {
        _window.Activated -= OnWindowActivationChanged;
        _window.Deactivated -= OnWindowActivationChanged;
      }
    };
  }

  public Color Color { get; set; } = Colors.Black;
  public Color InactiveColor { get; set; } = Colors.Black;
  public Thickness Radius { get; set; }
  public Thickness Shrink { get; set; }
  public Color WindowOutterBorderColor { get; set; } = Colors.Transparent;
  public Thickness WindowOutterBorderThickness { get; set; }
  public bool CanResize { get; set; }

  /// <summary>阴影的不透明度倍数。</summary>
  public new double Opacity { get; set; } = 1;

  /// <summary>把离内边缘的相对距离（1 为内边缘，0 为外边缘）映射为不透明度的函数。</summary>
  public Func<double, double> GradientFunc { get; set; } = x => x;

  /// <summary>
  /// Example: `Radius.Left` 12 and `Shrink.Left` 4 give an 8-pixel left band; a `Shrink` larger
  /// than `Radius` gives 0, not a negative width.
  /// </summary>
  private Thickness ShadowWidth => new(Math.Max(0, Radius.Left - Shrink.Left), Math.Max(0, Radius.Top - Shrink.Top),
    Math.Max(0, Radius.Right - Shrink.Right), Math.Max(0, Radius.Bottom - Shrink.Bottom));

  private void OnWindowActivationChanged(object? sender, EventArgs e) => InvalidateVisual();

  protected override Size MeasureOverride(Size constraint)
  {
    var s = ShadowWidth;
    // The child gets the constraint minus the band on both axes; an infinite constraint stays
    // infinite.
    Child?.Measure(new Size(Math.Max(0, constraint.Width - s.Left - s.Right), Math.Max(0, constraint.Height - s.Top - s.Bottom)));
    var child = Child?.DesiredSize ?? new Size();
    // Desired size is the child plus the band; a 200-wide child with 8 on each side asks for 216.
    return new Size(child.Width + s.Left + s.Right, child.Height + s.Top + s.Bottom);
  }

  protected override Size ArrangeOverride(Size arrangeSize)
  {
    Child?.Arrange(Inner(arrangeSize));
    return arrangeSize;
  }

  private Rect Inner(Size size)
  {
    var s = ShadowWidth;
    // The child's slot starts at the band's inner corner, and its size is clamped at zero when the
    // element is smaller than the band.
    return new Rect(s.Left, s.Top, Math.Max(0, size.Width - s.Left - s.Right), Math.Max(0, size.Height - s.Top - s.Bottom));
  }

  protected override void OnRender(DrawingContext dc)
  {
    var s = ShadowWidth;
    var inner = Inner(RenderSize);
    var color = _window is { IsActive: false } ? InactiveColor : Color;
    // Each band runs only along the inner rectangle's length, so the four corner squares are not
    // painted. Start and end points put gradient offset 0 at the inner edge: the top band goes
    // from its bottom (0,1) up to (0,0).
    Edge(dc, color, new Rect(inner.Left, 0, inner.Width, s.Top), new Point(0, 1), new Point(0, 0));
    Edge(dc, color, new Rect(inner.Left, inner.Bottom, inner.Width, s.Bottom), new Point(0, 0), new Point(0, 1));
    Edge(dc, color, new Rect(0, inner.Top, s.Left, inner.Height), new Point(1, 0), new Point(0, 0));
    Edge(dc, color, new Rect(inner.Right, inner.Top, s.Right, inner.Height), new Point(0, 0), new Point(1, 0));
    var b = WindowOutterBorderThickness;
    // The border is drawn only when the thickness sum is positive, in this element's own render
    // layer, which sits beneath the child.
    if (b.Left + b.Top + b.Right + b.Bottom > 0)
    {
      var brush = new SolidColorBrush(WindowOutterBorderColor);
      // Each strip is capped at the inner size, so a border thicker than the content area cannot
      // spill into the shadow band.
      dc.DrawRectangle(brush, null, new Rect(inner.Left, inner.Top, inner.Width, Math.Min(b.Top, inner.Height)));
      dc.DrawRectangle(brush, null, new Rect(inner.Left, Math.Max(inner.Top, inner.Bottom - b.Bottom), inner.Width, Math.Min(b.Bottom, inner.Height)));
      dc.DrawRectangle(brush, null, new Rect(inner.Left, inner.Top, Math.Min(b.Left, inner.Width), inner.Height));
      dc.DrawRectangle(brush, null, new Rect(Math.Max(inner.Left, inner.Right - b.Right), inner.Top, Math.Min(b.Right, inner.Width), inner.Height));
    }
  }

  private void Edge(DrawingContext dc, Color color, Rect rect, Point start, Point end)
  {
    // A side with zero band width or zero inner length is skipped.
    if (rect.Width <= 0 || rect.Height <= 0)
    {
      return;
    }

    var brush = new LinearGradientBrush { StartPoint = start, EndPoint = end };
    // Nine stops at offsets 0, 0.125, … 1. `x` falls from 1 at the inner edge to 0 at the outer
    // edge, so the default `GradientFunc` fades linearly.
    for (var i = 0; i <= 8; i++)
    {
      var x = 1 - i / 8.0;
      // Dividing by `Math.Max(Opacity, 1)` caps the multiplier at 1, and the result is clamped to
      // 0–1 before scaling by the color's alpha. Example: alpha 255, `Opacity` 0.5, `x` 0.5 give
      // 0.25 × 255 = 63.75, stored as 63.
      var alpha = Math.Max(0, Math.Min(1, GradientFunc(x) * Opacity / Math.Max(Opacity, 1))) * color.A;
      brush.GradientStops.Add(new GradientStop(Color.FromArgb((byte)alpha, color.R, color.G, color.B), i / 8.0));
    }

    dc.DrawRectangle(brush, null, rect);
  }
}
