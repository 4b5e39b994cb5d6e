/*
 * Draws Image tiled over a rectangle that covers the board plus extra tiles at the edges. The tile
 * grid is anchored at the element's origin by an absolute brush viewport. All five dependency
 * properties are marked AffectsRender, so changing any of them redraws, and nothing is drawn while
 * Image is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Sytazo.Paint.Features.Controls;

public class TileImageBackground : FrameworkElement
{
    #region dependency-property

    public static DependencyProperty ImageProperty =
        DependencyProperty.Register("Image",
                                    typeof(ImageSource),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public ImageSource Image
    {
        get => (ImageSource)this.GetValue(ImageProperty);
        set => this.SetValue(ImageProperty, value);
    }

    /// <summary>
    /// Content scroll offset used to place the start of the drawn rectangle on a whole-tile
    /// boundary.
    /// </summary>
    public static DependencyProperty ContentOffsetProperty =
        DependencyProperty.Register("ContentOffset",
                                    typeof(Vector),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(new Vector(),
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public Vector ContentOffset
    {
        get => (Vector)this.GetValue(ContentOffsetProperty);
        set => this.SetValue(ContentOffsetProperty, value);
    }

    /// <summary>
    /// Used as a divisor for the drawn rectangle; it defaults to 0 and must be nonzero for a finite
    /// rectangle. ContentScaleY plays the same role vertically.
    /// </summary>
    public static DependencyProperty ContentScaleXProperty =
        DependencyProperty.Register("ContentScaleX",
                                    typeof(double),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(default(double),
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public double ContentScaleX
    {
        get => (double)this.GetValue(ContentScaleXProperty);
        set => this.SetValue(ContentScaleXProperty, value);
    }

    public static DependencyProperty ContentScaleYProperty =
        DependencyProperty.Register("ContentScaleY",
                                    typeof(double),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(default(double),
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public double ContentScaleY
    {
        get => (double)this.GetValue(ContentScaleYProperty);
        set => this.SetValue(ContentScaleYProperty, value);
    }

    /// <summary>
    /// Board size that, together with two extra tile widths or heights, sets how far the drawn
    /// rectangle extends.
    /// </summary>
    public static DependencyProperty BoardWidthProperty =
        DependencyProperty.Register("BoardWidth",
                                    typeof(double),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(default(double),
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public double BoardWidth
    {
        get => (double)this.GetValue(BoardWidthProperty);
        set => this.SetValue(BoardWidthProperty, value);
    }

    public static DependencyProperty BoardHeightProperty =
        DependencyProperty.Register("BoardHeight",
                                    typeof(double),
                                    typeof(TileImageBackground),
                                    new FrameworkPropertyMetadata(default(double),
                                                                  FrameworkPropertyMetadataOptions
                                                                      .AffectsRender));

    public double BoardHeight
    {
        get => (double)this.GetValue(BoardHeightProperty);
        set => this.SetValue(BoardHeightProperty, value);
    }

    #endregion

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (Image is null)
        {
            return;
        }

        var offsetX = this.ContentOffset.X;
        var offsetY = this.ContentOffset.Y;

        var contentWidth = BoardWidth;
        var contentHeight = BoardHeight;

        // Drops the remainder so the start lands on a whole tile. Example: offset 250 and width
        // 100 give 250 % 100 = 50, so left = -200. C# % keeps the dividend's sign, so an offset of
        // -250 gives left = 200.
        var left = -(offsetX - (offsetX % Image.Width));
        var top = -(offsetY - (offsetY % Image.Height));

        // A non-positive start moves back one more tile; -200 becomes -300, and 0 becomes -100. A
        // positive start is left alone.
        if (left <= 0)
        {
            left -= Image.Width;
        }

        if (top <= 0)
        {
            top -= Image.Height;
        }

        // Position and size are both divided by the content scale. Width is board width plus two
        // tiles, for example (800 + 200) / 1 = 1000 from left.
        var rect = new Rect(left / this.ContentScaleX,
                            top / this.ContentScaleY,
                            (contentWidth + (Image.Width * 2)) / this.ContentScaleX,
                            (contentHeight + (Image.Height * 2)) / this.ContentScaleY);

        // An absolute Viewport at (0,0) with the image's own size makes every tile exactly one
        // image, aligned to the element's origin whatever the rectangle's position.
        var brush = new ImageBrush(Image)
        { TileMode = TileMode.Tile, ViewportUnits = BrushMappingMode.Absolute, Viewport = new Rect(0, 0, Image.Width, Image.Height) };

        drawingContext.DrawRectangle(brush, null, rect);
    }
}
