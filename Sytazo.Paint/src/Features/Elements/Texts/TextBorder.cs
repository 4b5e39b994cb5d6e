/*
 * WPF visual that draws a placeholder frame. It paints one rectangle at the origin, sized by the
 * element's Width and Height, filled with Fill and outlined with BorderBrush at BorderThickness.
 * The outline's dash pattern is picked from BorderType. Every property is registered with
 * AffectsRender, so changing any of them makes WPF render the frame again.
 */
namespace Sytazo.Paint.Features.Elements.Texts
{
    using System.Windows;
    using System.Windows.Media;
    using Sytazo.Paint.Framework.Controls.Texts;

    /// <summary>
    ///     占位符框
    /// </summary>
    internal class TextBorder : FrameworkElement
    {
        /// <summary>
        /// Defaults to no brush, so the frame stays unfilled until Fill is set.
        /// </summary>
        public static readonly DependencyProperty FillProperty
            = DependencyProperty.Register("Fill", typeof(Brush), typeof(TextBorder)
                , new FrameworkPropertyMetadata(default(Brush),
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderBrushProperty
            = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(TextBorder),
                new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to 0, so the outline has no width until a thickness is set.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty
            = DependencyProperty.Register("BorderThickness", typeof(double), typeof(TextBorder),
                new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to None, which maps to no dash array in ParseBorderType.
        /// </summary>
        public static readonly DependencyProperty BorderTypeProperty
            = DependencyProperty.Register("BorderType", typeof(BorderType), typeof(TextBorder),
                new FrameworkPropertyMetadata(BorderType.None, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///     背景
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        ///     边框色
        /// </summary>
        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        ///     线条粗细
        /// </summary>
        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        ///     边框类型
        /// </summary>
        public BorderType BorderType
        {
            get { return (BorderType)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // WPF measures DashStyle dashes and offset in multiples of the pen thickness, so the
            // pattern scales with BorderThickness and starts shifted by one thickness.
            var centerPen = new Pen(BorderBrush, BorderThickness)
            {
                DashStyle = new DashStyle(ParseBorderType(BorderType), 1.0)
            };
            dc.DrawRectangle(Fill, centerPen, new Rect(0, 0, Width, Height));
        }

        /// <summary>
        /// Maps the four named border types to their shared dash arrays; None and any other value
        /// give null instead of an array.
        /// </summary>
        private DoubleCollection? ParseBorderType(BorderType type)
        {
            switch (type)
            {
                case BorderType.Normal:
                    return BorderDashArray.Normal;
                case BorderType.Dash:
                    return BorderDashArray.Dash;
                case BorderType.DotDash:
                    return BorderDashArray.DotDash;
                case BorderType.LongDash:
                    return BorderDashArray.LongDash;
                default:
                    return null;
            }
        }
    }
}
