/*
 * Wraps an ImageStroke as an erasable Element that draws through a child renderer and can be saved
 * and restored. Assigning InnerStroke swaps in a new ImageInkRenderer. The save info carries the
 * stroke's points, scale, image source and clip outline as text, so SetSaveInfo can rebuild both
 * the stroke and the clip.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Paint.Settings;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Geometry = System.Windows.Media.Geometry;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 图片画笔
    /// </summary>
    [Transform(PermittedTransforms.Default | PermittedTransforms.CenterScale)]
    public sealed class ImageInk : Element, ISavable<ImageInkSaveInfo>, IInk, IPermittedTransform
    {
        // 当前绘制的图片路径
        private ImageStroke _innerStroke;

        private ImageStroke InnerStroke
        {
            get => _innerStroke;

            set
            {
                // Reassigning the same stroke leaves the current renderer in place; any other
                // value replaces the single child.
                if (ReferenceEquals(_innerStroke, value))
                {
                    return;
                }
                _innerStroke = value;
                Children.Clear();
                Children.Add(new ImageInkRenderer(value));
            }
        }

        /// <summary>
        /// 使用动画构建，需要构造方法
        /// </summary>
        [UsedImplicitly]
        private ImageInk()
        {
            // Leaves InnerStroke and ClipGeometry unset; SetSaveInfo fills both.
            IsErasable = true;
        }

        public ImageInk(ImageStroke imageStroke)
        {
            InnerStroke = imageStroke;
            IsErasable = true;
            // The clip is a rectangle taken from Bounds as it stands once the stroke is in place.
            var clipGeometry = new PathGeometry();
            clipGeometry.AddGeometry(new RectangleGeometry(Bounds));
            ClipGeometry = clipGeometry;
        }

        /// <summary>
        /// 自定义 Render
        /// </summary>
        private class ImageInkRenderer : FrameworkElement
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

            protected override Size MeasureOverride(Size availableSize)
            {
                // The renderer asks for exactly the size of the stroke's own bounds, ignoring the
                // space offered.
                return _imageStroke.GetBounds().Size;
            }
        }

        #region Save

        /// <summary>
        /// The clip is written with the invariant culture, so Geometry.Parse in SetSaveInfo reads
        /// the same numbers whatever decimal separator the current locale uses.
        /// </summary>
        public ImageInkSaveInfo GetSaveInfo() => new ImageInkSaveInfo()
        {
            Points = InnerStroke.StylusPoints,
            Scale = InnerStroke.BitmapScale,
            Source = InnerStroke.InkImage.UriSource,
            ClipGeometry = ClipGeometry?.ToString(CultureInfo.InvariantCulture)
        };

        public void SetSaveInfo(ImageInkSaveInfo saveInfo)
        {
            InnerStroke = new ImageStroke(saveInfo.Points, new BitmapImage(saveInfo.Source), saveInfo.Scale);
            var clipGeometry = new PathGeometry();
            // The parsed outline is wrapped in a new PathGeometry, matching the form of clip the
            // main constructor builds.
            clipGeometry.AddGeometry(Geometry.Parse(saveInfo.ClipGeometry));
            ClipGeometry = clipGeometry;
        }

        #endregion

        PermittedTransforms IPermittedTransform.PermittedTransform =>
            PermittedTransforms.Default | PermittedTransforms.CenterScale;
    }
}
