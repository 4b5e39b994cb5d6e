/*
 * Element that shows an ImageStroke and can be erased and saved. Assigning InnerStroke wraps the
 * stroke in a nested ImageInkRenderer, which becomes the element's Child, draws the stroke and
 * measures to the stroke's bounds. The public constructor sets a clip covering the element bounds.
 * GetSaveInfo and SetSaveInfo round-trip the stylus points, bitmap scale, image URI and clip
 * geometry, with the clip stored as a string.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 自动调整剪切的墨迹
    /// </summary>
    [Transform(PermittedTransforms.RenderTransform)]
    public sealed class ImageInk : Element, ISavable<ImageInkSaveInfo>
    {
        private ImageStroke _innerStroke;

        private ImageStroke InnerStroke
        {
            get { return _innerStroke; }
            set
            {
                // Assigning the same stroke again keeps the existing renderer instead of building
                // a new Child.
                if (_innerStroke == value)
                    return;
                _innerStroke = value;
                Child = new ImageInkRenderer(value);
            }
        }

        /// <summary>
        /// Leaves InnerStroke null. SetSaveInfo has to run before GetSaveInfo, which dereferences
        /// InnerStroke.
        /// </summary>
        [UsedImplicitly]
        private ImageInk()
        {
            IsErasable = true;
        }

        public ImageInk(ImageStroke imageStroke)
        {
            InnerStroke = imageStroke;
            IsErasable = true;
            var geometry = new PathGeometry();
            // Bounds is read after InnerStroke has set the Child. The clip is a PathGeometry
            // holding that bounds rectangle.
            geometry.AddGeometry(new RectangleGeometry(Bounds));
            ClipGeometry = geometry;
        }

        private class ImageInkRenderer : UIElement
        {
            private readonly ImageStroke _imageStroke;

            public ImageInkRenderer([NotNull] ImageStroke imageStroke)
            {
                _imageStroke = imageStroke;
            }

            protected override void OnRender(DrawingContext dc)
            {
                _imageStroke.Draw(dc);
            }

            protected override Size MeasureCore(Size availableSize)
            {
                // The desired size is always the stroke's bounds size; availableSize is ignored.
                return _imageStroke.GetBounds().Size;
            }
        }

        public ImageInkSaveInfo GetSaveInfo()
        {
            var stylusPoints = InnerStroke.StylusPoints;
            return new ImageInkSaveInfo
            {
                Points = stylusPoints,
                Scale = InnerStroke.BitmapScale,
                Source = (Sytazo.Storage.Standard.Uri)InnerStroke.InkImage.UriSource,
                ClipGeometry = ClipGeometry?.ToString()
            };
        }

        public void SetSaveInfo(ImageInkSaveInfo saveInfo)
        {
            InnerStroke = new ImageStroke(saveInfo.Points, new BitmapImage(saveInfo.Source), saveInfo.Scale);

            var geometry = new PathGeometry();
            // Rebuilds the clip as a PathGeometry from the string that GetSaveInfo stored.
            geometry.AddGeometry(Geometry.Parse(saveInfo.ClipGeometry));
            ClipGeometry = geometry;

        }
    }
}
