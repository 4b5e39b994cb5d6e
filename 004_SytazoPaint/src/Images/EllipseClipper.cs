/*
 * Clips a FrameworkElement to the ellipse inscribed in its size and keeps the clip in step when
 * the element resizes. A private attached property holds at most one clipper per element. Setting
 * the property attaches the clipper, and clearing it detaches the old one, which unhooks
 * SizeChanged and removes the clip.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Images
{
    internal sealed class EllipseClipper
    {
        private FrameworkElement _target;

        /// <summary>
        /// A clipper is added only when none is set, so repeated calls keep the existing one.
        /// </summary>
        internal static void Clip(FrameworkElement element)
        {
            if ((EllipseClipper)element.GetValue(ClipperProperty) == null)
            {
                element.SetValue(ClipperProperty, new EllipseClipper());
            }
        }

        internal static void Clear(FrameworkElement element)
        {
            if ((EllipseClipper)element.GetValue(ClipperProperty) != null)
            {
                element.ClearValue(ClipperProperty);
            }
        }

        private static readonly DependencyProperty ClipperProperty = DependencyProperty.RegisterAttached(
                "Clipper",
                typeof(EllipseClipper),
                typeof(EllipseClipper),
                new PropertyMetadata(null, OnClipperChanged));

        private static void OnClipperChanged(DependencyObject d, DependencyPropertyChangedEventArgs o)
        {
            var element = d as FrameworkElement;
            var oldClipper = o.OldValue as EllipseClipper;
            var newClipper = o.NewValue as EllipseClipper;
            // The old clipper is detached before the new one attaches, so one element never has
            // two SizeChanged handlers.
            oldClipper?.Detach();
            newClipper?.Attach(element);
        }

        private void Attach(FrameworkElement target)
        {
            _target = target;
            target.SizeChanged += OnSizeChanged;
            // An element that is not laid out yet, with near-zero size, is skipped here; its first
            // SizeChanged sets the clip.
            if (!Sytazo.Mathematics.Nearly.Equals(target.ActualWidth, 0, 0.1) && !Sytazo.Mathematics.Nearly.Equals(target.ActualHeight, 0, 0.1))
            {
                UpdateClip(target.RenderSize);
            }
        }

        private void Detach()
        {
            var target = _target;
            target.SizeChanged -= OnSizeChanged;
            target.ClearValue(UIElement.ClipProperty);
            _target = null;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateClip(e.NewSize);
        }

        private void UpdateClip(Size size)
        {
            // An existing EllipseGeometry clip is reused; any other clip is replaced. Example:
            // size 200x100 gives centre (100,50) and radii 100 and 50.
            var geometry = _target.Clip as EllipseGeometry;
            if (geometry == null)
            {
                geometry = new EllipseGeometry();
                _target.Clip = geometry;
            }

            var width = size.Width / 2;
            var height = size.Height / 2;
            geometry.Center = new System.Windows.Point(width, height);
            geometry.RadiusX = width;
            geometry.RadiusY = height;
        }
    }
}
