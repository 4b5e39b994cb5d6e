/*
 * Shows a bitmap as a single character. State comes from ImageCharSaveInfo through SetSaveInfo,
 * which copies the center and size and builds the Image right away; Render builds the Image only
 * if it is still missing. StyleAdapter rescales the image to the new font's char height while
 * keeping the aspect ratio, and it keeps the last args so that an unchanged font size skips the
 * rebuild. DeepClone goes through GetSaveInfo and SetSaveInfo, so the clone gets its own Image.
 */
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using UIElement = System.Windows.UIElement;

namespace Sytazo.Windows.TextEditorPlus.Extensions.SupportedExtChars
{
    /// <summary>
    /// 图片字符，顾名思义，将一个图片当作一个字符放入到文本框中
    /// <para>正常情况下对于图片字符而言，他的逻辑中心点就是他的图片中心点，这样旋转的时候不会导致图片变形</para>
    /// </summary>
    public class ImageChar : ExtensionalChar
    {
        /// <summary>
        /// 存储的对象，里面存储了大小 逻辑中心点 等等
        /// </summary>
        private ImageCharSaveInfo _saveInfo;

        // 真正的图片内容
        private Image _image;

        private Point _logicalCenter;

        private Size _size;

        /// <summary>
        /// Holds the last args passed to StyleAdapter; it stays null until the first call, and that
        /// null forces a resize.
        /// </summary>
        private PropertyChangedArgs _currentFeature;

        public override Point LogicalCenter { get { return _logicalCenter; } set { _logicalCenter = value; } }

        public override Size Size
        {
            get { return _size; }

            set { _size = value; }
        }

        public override UIElement Render(RunProperty runProperty = null)
        {
            EnsureImage();

            return _image;
        }

        public override void StyleAdapter(PropertyChangedArgs propertyChangedArgs)
        {
            if (IsFontSizeChanged(propertyChangedArgs))
            {
                var size = TextEditorExtManager.GetTextCharSize(propertyChangedArgs.NewValue);
                // The height follows the font's default char height, and the width is derived from
                // the image source for that height, so the aspect ratio is kept.
                var width = TextHelperInner.GetImageWidthWithExtractHeight(_saveInfo.Source!.Value, size.Height);

                // 如果字体大小变化了 那么用户希望是图片也正常适配的
                // 图片字符需要保证 等比缩小
                Size = new Size(width, size.Height);
                // The center sits at x = 0 and half the height; for example, a 24-high char gets
                // (0, 12).
                LogicalCenter = new Point(0, Size.Height / 2);

                // Builds a new Image so its Width and Height match the new Size; the old _image is
                // replaced, not resized.
                UpdateImage();
            }

            // Stored on every call, even when no resize happened, so the next comparison uses the
            // latest args.
            _currentFeature = propertyChangedArgs;
        }

        /// <summary>
        /// Returns true for any FontSize or whole-RunProperty change, and for the first call;
        /// otherwise it returns true only if the font size differs between the previous and new
        /// NewValue. Example: a previous size of 12 and a new size of 12 under another property
        /// type returns false.
        /// </summary>
        private bool IsFontSizeChanged(PropertyChangedArgs propertyChangedArgs)
        {
            if (propertyChangedArgs.Property == PropertyType.FontSize)
            {
                return true;
            }

            if (propertyChangedArgs.Property == PropertyType.RunProperty)
            {
                return true;
            }

            if (_currentFeature == null)
            {
                return true;
            }

            // 字体大小发生了变化
            if (!Converter.AreEquals(_currentFeature.NewValue.FontSize, propertyChangedArgs.NewValue.FontSize))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds a fresh save info from the current center and size, reusing only Source from the
        /// stored one, so sizes changed by StyleAdapter are what get saved.
        /// </summary>
        public override ExtCharSaveInfo GetSaveInfo()
        {
            return new ImageCharSaveInfo()
            {
                Source = _saveInfo.Source,
                LogicalCenter = (Sytazo.Storage.Standard.Point) LogicalCenter,
                Size = (Sytazo.Storage.Standard.Size) Size,
            };
        }

        public override void SetSaveInfo(ExtCharSaveInfo extCharSaveInfo)
        {
            // The cast throws for any other ExtCharSaveInfo subtype. The object passed in is kept,
            // and later image builds read Source from it.
            _saveInfo = (ImageCharSaveInfo) extCharSaveInfo;
            LogicalCenter = (Point) _saveInfo.LogicalCenter;
            Size = (Size) _saveInfo.Size;
            UpdateImage();
        }

        public override ExtensionalChar DeepClone()
        {
            var charObject = new ImageChar();
            charObject.SetSaveInfo(GetSaveInfo());
            return charObject;
        }

        /// <summary>
        /// 确保可以绘制
        /// </summary>
        private void EnsureImage()
        {
            // Builds the image only when none exists yet and a source is set; otherwise Render
            // returns the current _image as it is.
            if (_image == null && _saveInfo.Source != null)
            {
                UpdateImage();
            }
        }

        /// <summary>
        /// 更新图片
        /// </summary>
        private void UpdateImage()
        {
            // BeginInit and EndInit bracket the UriSource assignment so the bitmap loads from that
            // URI; Stretch.Uniform keeps the aspect ratio within Size.
            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = (System.Uri) _saveInfo.Source;
            bitmapImage.EndInit();
            var image = new Image()
            {
                Source = bitmapImage,
                Width = Size.Width,
                Height = Size.Height,
                Stretch = System.Windows.Media.Stretch.Uniform
            };
            _image = image;
        }
    }
}
