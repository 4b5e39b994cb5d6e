/*
 * Draws a round marker element whose visible ellipse has the given radius, centred inside a square
 * that is twice that ellipse's diameter. A transparent ellipse is drawn over the whole square
 * first, so hit testing covers more than the visible mark. The coloured ellipse uses Fill and a
 * cached pen built from Stroke. Origin turns a centre point into a top-left Margin and back.
 * Returning a null layout clip lets the drawing extend past the layout slot.
 */
using System.Windows;
using System.Windows.Media;


namespace Sytazo.Paint.Table
{
    internal class EllipseTagElement : FrameworkElement
    {
        /// <summary>
        /// Registered with AffectsRender, so changing Fill redraws the element without a change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(EllipseTagElement), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        // DependencyProperty
        public Brush? Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// Uses a change callback rather than AffectsRender, because the cached pen has to be
        /// rebuilt before the next render.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(EllipseTagElement),
            new PropertyMetadata(null, StrokePropertyChanged));

        // DependencyProperty
        public Brush? Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        private static void StrokePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not EllipseTagElement element) return;
            // Replaces the cached pen with a new 2-unit pen for the new brush, then forces a
            // redraw so the new outline appears.
            element.stroke = new Pen((Brush)e.NewValue, 2);
            element.InvalidateVisual();
        }

        /// <summary>
        /// Cached outline pen; it stays null until Stroke changes or OnRender builds it from a
        /// non-null Stroke.
        /// </summary>
        private Pen? stroke;

        private const double StrokeThickness = 2;

        /// <summary>
        /// 根据传入半径构造
        /// </summary>
        public EllipseTagElement(double radius)
        {
            // The size is four times the radius: radius 5 gives a 20×20 element, and OnRender
            // draws the visible ellipse at Width/4 = 5, the requested radius.
            Width = radius * 4;
            Height = radius * 4;
        }

        public Point Origin
        {
            // Centre is margin plus half the size: with Margin.Left 10 and Width 20, X is 20.
            get => new(Margin.Left + Width / 2, Margin.Top + Height / 2);
            // Inverse of the getter; it reads Width and Height, which the constructor has already
            // set. Right and bottom margins are zero, so only top-left placement matters.
            set => Margin = new Thickness(
                value.X - Width / 2,
                value.Y - Height / 2,
                0,
                0
            );
        }

        private bool IsHorizontal = false;
        public bool IsHorizontalTag
        {
            get => IsHorizontal;
            set => IsHorizontal = value;
        }

        /// <summary>
        /// Both ellipses share the element centre (Width/2, Height/2); the outer one uses the full
        /// half-size and the visible one uses half of that.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var radiusX = Width / 2;
            var radiusY = Height / 2;

            drawingContext.DrawEllipse(
                Brushes.Transparent,
                null,
                new Point(radiusX, radiusY),
                radiusX,
                radiusY);

            // When Stroke is null the pen stays null, so the ellipse is drawn without an outline
            // and the pen is tried again on the next render.
            stroke ??= Stroke != null ? new Pen(Stroke, StrokeThickness) : null;

            drawingContext.DrawEllipse(
                Fill,
                stroke,
                new Point(radiusX, radiusY),
                radiusX / 2,
                radiusY / 2
            );
        }

        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null!;
        }
    }
}
