/*
 * Shows an image file as a slide element whose layout, extensions and brightness and contrast
 * levels can be saved and restored. While the element is in the visual tree, the file is decoded
 * at full size, with GIFs animating through WpfAnimatedGif. Outside it, the decode is reduced so
 * the longer side is 360 when the area exceeds 360 × 360. BitmapWidth and BitmapHeight keep the
 * file's own size, which SetLayout scales from and GetObjectData saves. Brightness and contrast
 * rewrite the pixels of the current Source into a new WriteableBitmap and record the level
 * reached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Algorithm;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Media;
using Sytazo.Windows.Storage;
using WpfAnimatedGif;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// Images keep their aspect ratio under transform unless told otherwise; the brightness and
    /// contrast values below are offsets applied to Source, and applied again when Loaded or
    /// Unloaded swaps Source for a fresh decode.
    /// </summary>
    [Transform(PermittedTransforms.FixedRatioTransformByDefault)]
    public class Picture : Image, IPicture
    {
        /// <summary>
        /// Set by InitPicture and Reload; Format reads its extension, and GetObjectData saves its
        /// LocalPath.
        /// </summary>
        public Uri FilePath { get; private set; }



        /// <summary>
        /// Size of the decoded file in device-independent units, set only by InitPicture; SetLayout
        /// scales relative to this and the height below.
        /// </summary>
        public double BitmapWidth { get; private set; }

        /// <summary>
        /// Stored as a double but always used truncated to int; 0 means no change from the file's
        /// pixels.
        /// </summary>
        public double BitmapBright { get; private set; }

        public double BitmapContrast { get; private set; }//对比度

        public double BitmapHeight { get; private set; }

        #region IImage 成员

        /// <summary>
        /// Throws if FilePath is still null, as it is after the parameterless constructor until
        /// SetObjectData runs.
        /// </summary>
        public ImageFormat Format
        {
            get { return ImageFormat.FromFileName(FilePath.AbsolutePath); }
        }

        public ExtensionCollection<IElement> Extensions { get; private set; }
        #endregion
        #region Ctor

        [Obsolete("Picture 的无参构造函数仅供反射调用。", true)]
        [UsedImplicitly]
        private Picture()
        {
            // Sets up only Extensions; FilePath and Source stay unset until SetObjectData calls
            // InitPicture.
            Extensions = new ExtensionCollection<IElement>(this);
        }

        public Picture(string filePath)
            : this(new Uri(filePath))
        {
        }

        public Picture(Uri filePath)
        {
            InitPicture(filePath);
        }

        /// <summary>
        /// Shared by the constructor and SetObjectData, so it resets brightness and contrast to 0
        /// and replaces Extensions on each restore.
        /// </summary>
        private void InitPicture(Uri filePath)
        {
            FilePath = filePath;
            // Decoded only to read the file's size; the displayed Source is loaded separately
            // below.
            var image = new BitmapImage(filePath) { CacheOption = BitmapCacheOption.OnLoad };
            BitmapWidth = image.Width;
            BitmapHeight = image.Height;
            Width = image.Width;
            Height = image.Height;
            // Not yet in the visual tree, so a thumbnail is decoded; OnLoaded swaps in the full
            // image later.
            Source = LoadImageSource(IsLoaded == false);

            // Removing before adding keeps a single handler each when SetObjectData calls this
            // again on the same element.
            Loaded -= OnLoaded;
            Loaded += OnLoaded;

            Unloaded -= OnUnloaded;
            Unloaded += OnUnloaded;

            // Source now holds the file's own pixels, so the levels go back to 0; SetObjectData
            // applies saved levels afterwards.
            BitmapBright = 0;
            BitmapContrast = 0;
            // A fresh collection on every call; SetObjectData loads saved extensions into it after
            // this returns.
            Extensions = new ExtensionCollection<IElement>(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadCache();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Cache();
        }

        private BitmapImage LoadImageSource(bool isThumb = false)
        {
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Only full-size loads hand a GIF to WpfAnimatedGif; a GIF thumbnail takes the
                // still-image path.
                if (isThumb == false && IsGif(FilePath.OriginalString))
                {
                    bitmap.UriSource = FilePath;
                    ImageBehavior.SetAnimatedSource(this, bitmap);
                    bitmap.EndInit();
                }
                else
                {
                    if (FilePath.IsFile)
                    {
                        // The stream is closed right after EndInit, which works because the OnLoad
                        // cache option makes the decode finish during EndInit.
                        using (var stream = File.OpenRead(FilePath.LocalPath))
                        {
                            if (isThumb)
                            {
                                // Uses the element's Width and Height, which InitPicture sets from
                                // the file. Example: 1200 × 800 exceeds 129600, ratio 1.5, so it
                                // decodes at 360 × 240; 300 × 300 and 1000 × 100 stay at full
                                // size.
                                var imageRatio = Width / Height;
                                if (Width * Height > 360 * 360)
                                {
                                    double w, h;
                                    if (Width > Height)
                                    {
                                        w = 360;
                                        h = w / imageRatio;
                                    }
                                    else
                                    {
                                        h = 360;
                                        w = h * imageRatio;
                                    }
                                    bitmap.DecodePixelWidth = (int)Math.Round(w);
                                    bitmap.DecodePixelHeight = (int)Math.Round(h);
                                }
                            }
                            bitmap.StreamSource = stream;
                            bitmap.EndInit();
                        }
                    }
                    else
                    {
                        // Non-file URIs are decoded from the URI itself.
                        bitmap.UriSource = FilePath;
                        bitmap.EndInit();
                    }
                }
                // Freezing makes the bitmap read-only and usable from other threads.
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, gives a null Source instead of an
                // exception.
                return null;
            }
        }

        private static bool IsGif(string path)
        {
            // Checks only the path's ending, ignoring case.
            return path.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion 

        #region IAppElement

        public void Transform(TransformDelta delta)
        {
            this.FreeTransform(delta);
        }

        #endregion

        #region ISavable 成员

        public void SetLayout(Rect bounds)
        {
            Size size = new Size(BitmapWidth, BitmapHeight);
            // Infinite values mean a side is not given. Both infinite keep the file's size; one
            // infinite has that side derived from the given one through the size helper.
            if (double.IsPositiveInfinity(bounds.Width) && double.IsPositiveInfinity(bounds.Height))
            {
                bounds.Size = size;
            }
            else if (double.IsPositiveInfinity(bounds.Width))
            {
                size = size.UniformSetHeight(bounds.Height);
                bounds.Size = size;
            }
            else if (double.IsPositiveInfinity(bounds.Height))
            {
                size = size.UniformSetWidth(bounds.Width);
                bounds.Size = size;
            }

            // Scale maps the file's size onto the bounds, then translation moves it to the bounds'
            // origin. Example: a 400 × 200 picture in a 200 × 100 box at (10, 20) scales by 0.5 on
            // both axes and shifts by (10, 20).
            Matrix resizeMatrix = new Matrix();
            resizeMatrix.Scale(bounds.Width / BitmapWidth, bounds.Height / BitmapHeight);
            resizeMatrix.Translate(bounds.X, bounds.Y);
            MatrixTransform resizeTransform = new MatrixTransform(resizeMatrix);
            // Layout is applied through RenderTransform only; Width and Height keep the file's
            // size.
            RenderTransform = resizeTransform;
            UpdateLayout();
        }

        public SaveInfo GetObjectData()
        {
            var info = SaveInfoFactory.New(this);
            info.SaveExtensions<IElement>(Extensions);

            // Stored as a resource under SourcePath, the key SetObjectData reads back.
            info.AddResource("SourcePath", FilePath.LocalPath);
            info.SetMatrixTransform(RenderTransform);
            info.SetDouble("BitmapWidth", BitmapWidth);
            info.SetDouble("BitmapHeight", BitmapHeight);
            // Levels are saved as they stand, so a restore can apply them again to the file's own
            // pixels.
            info.SetDouble("BitmapBright", BitmapBright);
            info.SetDouble("BitmapContrast", BitmapContrast);
            return info;
        }

        public void SetObjectData(SaveInfo info)
        {
            // InitPicture resets levels to 0 and replaces Extensions, so extensions are loaded
            // after it and the saved levels applied from 0.
            InitPicture(new Uri(info.GetResource("SourcePath"), UriKind.RelativeOrAbsolute));
            RenderTransform = info.GetMatrixTransform(Matrix.Identity);
            info.LoadExtensions<IElement>(Extensions);

            var bitmapBright = info.GetDouble("BitmapBright", 0);
            // NaN and values whose integer part is 0 are skipped; 12.7 is applied as 12.
            if (double.IsNaN(bitmapBright) == false && (int)bitmapBright != 0)
                BitmapBrightEvent((int)bitmapBright);

            var bitmapContrast = info.GetDouble("BitmapContrast", 0);
            if (double.IsNaN(bitmapContrast) == false && (int)bitmapContrast != 0)
                BitmapContrastEvent((int)bitmapContrast);
        }
        #endregion
        #region 图片处理 （亮度和对比度）
        public void BitmapBrightEvent(int iBrightness)
        {
            // The change is relative to the stored level: stored 10, requested 25 raises each
            // colour byte by 15, so 250 becomes 255 after clamping. The new level is stored even
            // when the difference is 0.
            int iBitmapBrightness = iBrightness - (int)this.BitmapBright;
            this.BitmapBright = iBrightness;
            if (iBitmapBrightness == 0)
            {
                return;
            }
            // Starts from the current Source, so earlier adjustments stay in the pixels and only
            // the difference is added.
            WriteableBitmap tempWriteBmp = new WriteableBitmap(new FormatConvertedBitmap(this.Source as BitmapSource, PixelFormats.Bgra32, null, 0));
            uint[] tempPixelArray = new uint[tempWriteBmp.PixelWidth * tempWriteBmp.PixelHeight];
            // Any format is converted to Bgra32 above, so each pixel is 4 bytes with a straight
            // alpha; the stride is 4 bytes times the width.
            tempWriteBmp.CopyPixels(tempPixelArray, 4 * tempWriteBmp.PixelWidth, 0);
            for (uint y = 0; y < tempWriteBmp.PixelHeight; y++)
            {
                for (uint x = 0; x < tempWriteBmp.PixelWidth; x++)
                {
                    // The first three bytes get the same change, so their channel order does not
                    // matter; the fourth byte, alpha, is written back unchanged.
                    byte[] RGBA = BitConverter.GetBytes(tempPixelArray[y * tempWriteBmp.PixelWidth + x]);
                    int red = RGBA[0] + iBitmapBrightness;
                    int green = RGBA[1] + iBitmapBrightness;
                    int blue = RGBA[2] + iBitmapBrightness;
                    if (red < 0)
                        red = 0;
                    if (red > 255)
                        red = 255;
                    if (green < 0)
                        green = 0;
                    if (green > 255)
                        green = 255;
                    if (blue < 0)
                        blue = 0;
                    if (blue > 255)
                        blue = 255;
                    RGBA[0] = (byte)red;
                    RGBA[1] = (byte)green;
                    RGBA[2] = (byte)blue;
                    tempPixelArray[y * tempWriteBmp.PixelWidth + x] = BitConverter.ToUInt32(RGBA, 0);
                }
            }
            tempWriteBmp.WritePixels(new Int32Rect(0, 0, tempWriteBmp.PixelWidth, tempWriteBmp.PixelHeight), tempPixelArray, 4 * tempWriteBmp.PixelWidth, 0);
            // Source becomes a WriteableBitmap, which the next brightness or contrast call
            // converts again.
            this.Source = tempWriteBmp;
        }
        public void BitmapContrastEvent(int iBitmapContrast)
        {
            // Also relative to the stored level: a difference of 20 gives a factor of 1.2, and -20
            // gives 0.8.
            int iContrast = iBitmapContrast - (int)this.BitmapContrast;
            BitmapContrast = iBitmapContrast;
            if (iContrast == 0)
            {
                return;
            }
            double iContrastValue = (100.0 + iContrast) / 100.0;
            WriteableBitmap tempWriteBmp = new WriteableBitmap(new FormatConvertedBitmap(this.Source as BitmapSource, PixelFormats.Bgra32, null, 0));
            uint[] tempPixelArray = new uint[tempWriteBmp.PixelWidth * tempWriteBmp.PixelHeight];
            tempWriteBmp.CopyPixels(tempPixelArray, 4 * tempWriteBmp.PixelWidth, 0);
            for (uint y = 0; y < tempWriteBmp.PixelHeight; y++)
            {
                for (uint x = 0; x < tempWriteBmp.PixelWidth; x++)
                {
                    byte[] RGBA = BitConverter.GetBytes(tempPixelArray[y * tempWriteBmp.PixelWidth + x]);

                    // Each byte is stretched around the midpoint 127.5: with factor 1.2, 200
                    // becomes (200 − 127.5) × 1.2 + 127.5 = 214.5, stored as 214 after truncation.
                    double red = ((RGBA[0] / 255.0 - 0.5) * iContrastValue + 0.5) * 255;
                    double green = ((RGBA[1] / 255.0 - 0.5) * iContrastValue + 0.5) * 255;
                    double blue = ((RGBA[2] / 255.0 - 0.5) * iContrastValue + 0.5) * 255;
                    if (red < 0)
                        red = 0;
                    if (red > 255)
                        red = 255;
                    if (green < 0)
                        green = 0;
                    if (green > 255)
                        green = 255;
                    if (blue < 0)
                        blue = 0;
                    if (blue > 255)
                        blue = 255;
                    RGBA[0] = (byte)red;
                    RGBA[1] = (byte)green;
                    RGBA[2] = (byte)blue;
                    tempPixelArray[y * tempWriteBmp.PixelWidth + x] = BitConverter.ToUInt32(RGBA, 0);
                }
            }
            tempWriteBmp.WritePixels(new Int32Rect(0, 0, tempWriteBmp.PixelWidth, tempWriteBmp.PixelHeight), tempPixelArray, 4 * tempWriteBmp.PixelWidth, 0);
            this.Source = tempWriteBmp;
        }
        #endregion

        /// <summary>
        /// Loads the new file at full size whatever IsLoaded is; the size properties, levels and
        /// Extensions are left as they were.
        /// </summary>
        public void Reload(Uri filePath)
        {
            FilePath = filePath;
            Source = LoadImageSource();
        }

        #region 缓存加载原始图片和大图片之间的转换

        /// <summary>
        /// Called on Loaded to restore full resolution, with the stored brightness and contrast
        /// applied again.
        /// </summary>
        public void LoadCache()
        {
            // Full decode, including GIF animation.
            Source = LoadImageSource();
            ReapplyLevels();
        }

        public void Cache()
        {
            // Thumbnail decode, by the 360-pixel rule in LoadImageSource.
            Source = LoadImageSource(true);
            ReapplyLevels();
        }

        /// <summary>
        /// A freshly loaded Source holds the file's own pixels, so the stored levels are applied
        /// to it again from 0; a failed load leaves them stored.
        /// </summary>
        private void ReapplyLevels()
        {
            if (Source == null)
                return;
            // Example: stored brightness 30 is reset to 0, then BitmapBrightEvent(30) sees a
            // difference of 30 and applies it to the fresh pixels.
            int bright = (int)BitmapBright, contrast = (int)BitmapContrast;
            BitmapBright = 0;
            BitmapContrast = 0;
            BitmapBrightEvent(bright);
            BitmapContrastEvent(contrast);
        }
        #endregion
    }
}
