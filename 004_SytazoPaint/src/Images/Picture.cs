/*
 * A Picture element shows a local image file through an adapter chosen by the static factory,
 * hosting the adapter's presenter in a Border inside a Grid. Setting Source checks the file, then
 * either hands the new file to the existing adapter when the factory reports the same adapter
 * type, or terminates the old adapter and builds a new one. Viewbox, clipping shape, alpha and
 * frame style sit on top and round-trip through PictureSaveInfo. SaveToFileAsync writes the
 * cropped, clipped and faded bitmap, or copies the file when nothing alters it. Transform
 * callbacks hold back the element effect during rotating or scaling and restore it afterwards.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Media.Imaging;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Uri = System.Uri;

namespace Sytazo.Paint.Images
{
    [Transform(PermittedTransforms.FixedRatioTransformByDefault)]
    public sealed class Picture : MultimediaElement, ITransformSensitive, ISavable<PictureSaveInfo>, IMask
    {
        #region Static Initialization

        /// <summary>
        /// Shared by every Picture; replacing it affects only adapters created afterwards.
        /// </summary>
        private static PictureFactory _factory = new PictureFactory();

        /// <summary>
        /// 获取或设置用于创建图片适配器的工厂对象。
        /// 设置为 null 时引发异常。
        /// </summary>
        [NotNull]
        public static PictureFactory Factory
        {
            get { return _factory; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Factory");

                _factory = value;
            }
        }

        #endregion

        #region General Properties

        /// <summary>
        /// Both stay null until the first Source assignment; GetAdapterWithVerifying guards the
        /// members that need the adapter.
        /// </summary>
        private FileInfo _file;
        private PictureAdapter _adapter;

        /// <exception cref="ArgumentNullException">此属性被设置为空引用。</exception>
        /// <exception cref="ArgumentException">此属性被设置为非文件 Uri。</exception>
        /// <exception cref="FileNotFoundException">此属性被设置为本地文件，而文件不存在。</exception>
        [NotNull]
        public override Uri Source
        {
            // Rebuilt from the stored FileInfo each time, so it carries the full path of the file.
            get { return new Uri(_file.FullName, UriKind.Absolute); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Source");

                if (!value.IsFile)
                    throw new ArgumentException("只允许本地文件作为图片的源。");

                // LocalPath turns the file Uri into a path; the existence check holds only for
                // this moment.
                var file = new FileInfo(value.LocalPath);
                if (!file.Exists)
                    throw new FileNotFoundException("指定的图片源文件不存在。");

                var oldFileName = _file?.FullName;
                var newFileName = file.FullName;
                // Same adapter type keeps adapter and presenter, and the adapter's FileInfo setter
                // triggers its own reload. Because oldFileName is null on the first assignment,
                // that one always takes the else branch and creates the adapter.
                if (oldFileName != null && Factory.AreSameAdapterType(oldFileName, newFileName))
                {
                    _file = file;
                    _adapter.FileInfo = file;
                }
                else
                {
                    // The old presenter is detached from the Border before the adapter is
                    // terminated and replaced.
                    _pictureHost.Child = null;

                    _adapter?.Terminate();

                    _file = file;
                    _adapter = _factory.CreateAdapter(file.FullName);
                    // Initialize sets FileInfo while the new adapter's file is still null, so no
                    // OnSourceChanged is raised; the presenter is built from this file directly.
                    _adapter.Initialize(file);

                    _pictureHost.Child = _adapter.Presenter;
                }

                // Display name without extension, e.g. C:\img\cat.png gives cat.
                FileName = System.IO.Path.GetFileNameWithoutExtension(_file.Name);
            }
        }

        /// <exception cref="InvalidOperationException">在设置 Source 属性之前调用。</exception>
        public Size OriginalSize => GetAdapterWithVerifying().OriginalSize;

        /// <exception cref="InvalidOperationException">在设置 Source 属性之前调用。</exception>
        public Rect Viewbox
        {
            get
            {
                // The adapter keeps a relative viewbox; this scales it to pixels and rounds, e.g.
                // (0.25, 0, 0.5, 1) on 400x300 gives (100, 0, 200, 300).
                var adapter = GetAdapterWithVerifying();
                var originalSize = adapter.OriginalSize;
                var viewbox = adapter.Viewbox;
                return Round(new Rect(
                    viewbox.X * originalSize.Width,
                    viewbox.Y * originalSize.Height,
                    viewbox.Width * originalSize.Width,
                    viewbox.Height * originalSize.Height));
            }
            set
            {
                // Inverse of the getter: pixels divided by OriginalSize, e.g. (100, 0, 200, 300)
                // on 400x300 stores (0.25, 0, 0.5, 1). No rounding here; the getter rounds on
                // read.
                var adapter = GetAdapterWithVerifying();
                var originalSize = adapter.OriginalSize;
                adapter.Viewbox = new Rect(
                    value.X / originalSize.Width,
                    value.Y / originalSize.Height,
                    value.Width / originalSize.Width,
                    value.Height / originalSize.Height);
            }
        }

        /// <summary>
        /// 使用 <see cref="Alpha"/> 代替该属性。
        /// 获取或设置图片的不透明度。
        /// </summary>
        [Obsolete("图片的不透明度属性由 Alpha 控制，Opacity 属性作为 Element 的通用不透明度控制（如动画）。")]
        public double Opacity
        {
            get { return Alpha; }
            set { Alpha = value; }
        }

        /// <summary>
        /// 获取或设置图片的不透明度。
        /// </summary>
        public double Alpha
        {
            // Alpha fades the host Grid set as Child, leaving the element's own Opacity free for
            // other uses such as animation.
            get { return Child.Opacity; }
            set { Child.Opacity = value; }
        }

        private ClippingShape _clippingShape;
        /// <summary>
        /// 获取或设置当前图片的显示区域。
        /// </summary>
        public ClippingShape ClippingShape
        {
            get { return _clippingShape; }
            set
            {
                // Assigning the same shape again does no clipper work.
                if (Equals(_clippingShape, value))
                    return;

                _clippingShape = value;
                // Only Ellipse installs a clip on the Border; Rectangle and Others both clear it.
                if (value == ClippingShape.Ellipse)
                    EllipseClipper.Clip(_pictureHost);
                else
                    EllipseClipper.Clear(_pictureHost);
            }
        }

        /// <summary>
        /// 获取图片当前的图片样式类型。
        /// </summary>
        private PictureStyleType _pictureStyleType;
        public PictureStyleType PictureStyleType
        {
            get
            {
                return _pictureStyleType;
            }
            set
            {
                if (Equals(_pictureStyleType, value))
                    return;

                _pictureStyleType = value;
                // Default removes the frame Grid from the panel hosting _pictureHost; any other
                // style creates the frame Grid on first use and reuses it after that.
                if (value == PictureStyleType.Default)
                {
                    PictureStyleGenerator.Update(this, _frameHost, value);
                    (_pictureHost.Parent as Panel).Children.Remove(_frameHost);
                    _frameHost = null;
                }
                else if (_frameHost == null)
                {
                    _frameHost = new Grid();
                    (_pictureHost.Parent as Panel).Children.Add(_frameHost);
                    PictureStyleGenerator.Update(this, _frameHost, value);
                }
                else
                {
                    PictureStyleGenerator.Update(this, _frameHost, value);
                }
            }
        }

        /// <summary>
        /// 获取当前图片显示的图像帧对象。
        /// 对于静态图片，该对象是图片本身；对于动图，则获取当时显示的动图帧。
        /// 该对象可能会在过程中发生更改。
        /// </summary>
        public ImageSource GetCurrentImage()
        {
            // Only a FlexibleImage presenter yields an image; the Grid used by
            // AnimationImageAdapter gives null.
            return (_adapter.Presenter as FlexibleImage)?.CurrentImage;
        }

        public async Task SaveToFileAsync(string fileName)
        {
            var adapter = GetAdapterWithVerifying();
            // Only single-frame bitmaps are re-encoded; every other adapter copies the source
            // file, overwriting the target.
            if (adapter is BitmapAdapter)
            {
                var uri = Source;
                // Pixel viewbox rounded to integers, as CroppedBitmap requires.
                var viewbox = ConvertToInt32(Viewbox);
                // Ellipse clips always re-encode. Otherwise, when the shown size matches the
                // natural size within 0.1 and alpha is exactly 1, the original file is copied
                // unchanged.
                if (ClippingShape == ClippingShape.Ellipse)
                    await ExportToEllipseImageFileAsync(fileName, uri, viewbox, Alpha);
                else if (Nearly.Equals(OriginalSize, Viewbox.Size, 0.1) && Equals(Alpha, 1d))
                    await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
                else
                    await ExportToRectangleImageFileAsync(fileName, uri, viewbox, Alpha);
            }
            else
            {
                await Task.Run(() => File.Copy(Source.LocalPath, fileName, true));
            }
        }

        /// <summary>
        /// Rounds each value to whole pixels but keeps the double Rect type.
        /// </summary>
        private static Rect Round(Rect rect)
        {
            return new Rect(
                (int)Math.Round(rect.Left),
                (int)Math.Round(rect.Top),
                (int)Math.Round(rect.Width),
                (int)Math.Round(rect.Height));
        }

        private static Int32Rect ConvertToInt32(Rect rect)
        {
            return new Int32Rect(
                (int)Math.Round(rect.Left),
                (int)Math.Round(rect.Top),
                (int)Math.Round(rect.Width),
                (int)Math.Round(rect.Height));
        }

        /// <summary>
        /// 将指定图片 <paramref name="source"/> 按椭圆裁剪后导出到文件。
        /// </summary>
        private static async Task ExportToEllipseImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
        {
            // Decoding and cropping run on a worker thread; Freeze lets the bitmap be used back on
            // the calling thread.
            BitmapSource bitmap = await Task.Run(() =>
            {
                var img = new BitmapImage(source);
                var croppedBitmap = new CroppedBitmap(img, viewbox);
                croppedBitmap.Freeze();
                return croppedBitmap;
            });

            var bitmapSize = new Size(viewbox.Width, viewbox.Height);
            var centerX = viewbox.Width / 2.0;
            var centerY = viewbox.Height / 2.0;
            // The ellipse is inscribed in the crop, centred at half width and height, e.g. a
            // 200x100 crop gives radii 100 and 50.
            var rectangle = new Rectangle
            {
                Fill = new ImageBrush(bitmap)
                {
                    Opacity = opacity
                },
                Clip = new EllipseGeometry
                {
                    Center = new Point(centerX, centerY),
                    RadiusX = centerX,
                    RadiusY = centerY
                }
            };
            // Measure and Arrange give the off-screen Rectangle a layout size before it is turned
            // into an image.
            rectangle.Measure(bitmapSize);
            rectangle.Arrange(new Rect(bitmapSize));
            bitmap = rectangle.ToImageSource();

            // The Rectangle is built and converted on the calling thread; only the save runs on a
            // worker.
            await Task.Run(() => bitmap.SaveToFile(exportFileName, true));
        }

        /// <summary>
        /// 将指定图片 <paramref name="source"/> 按矩形裁剪后导出到文件。
        /// </summary>
        private static async Task ExportToRectangleImageFileAsync(string exportFileName, Uri source, Int32Rect viewbox, double opacity)
        {
            if (Equals(opacity, 1.0))
            {
                // Full opacity skips the Rectangle pass and encodes the crop directly on the
                // calling thread.
                new CroppedBitmap(new BitmapImage(source), viewbox).SaveToFile(exportFileName, true);
            }
            else
            {
                BitmapSource bitmap = await Task.Run(() =>
                {
                    var img = new BitmapImage(source);
                    var croppedBitmap = new CroppedBitmap(img, viewbox);
                    croppedBitmap.Freeze();
                    return croppedBitmap;
                });

                var bitmapSize = new Size(viewbox.Width, viewbox.Height);
                var rectangle = new Rectangle
                {
                    Fill = new ImageBrush(bitmap)
                    {
                        Opacity = opacity
                    },
                };
                rectangle.Measure(bitmapSize);
                rectangle.Arrange(new Rect(bitmapSize));
                bitmap = rectangle.ToImageSource();

                await Task.Run(() => bitmap.SaveToFile(exportFileName, true));
            }
        }

        /// <exception cref="InvalidOperationException">在设置 Source 属性之前调用。</exception>
        private PictureAdapter GetAdapterWithVerifying([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies propertyName, so the message names the member that was
            // used too early.
            if (_adapter == null)
                throw new InvalidOperationException($"在设置 {nameof(Source)} 之前，{propertyName} 属性或方法无效。");
            return _adapter;
        }

        /// <summary>
        /// Both read _adapter directly and return false before Source is set.
        /// </summary>
        public bool IsMultiFrame => _adapter is IMultiFrameImage;
        public bool IsSingleFrameBitmap => _adapter is BitmapAdapter;

        public IMultiFrameImage AsMultiFrameImage()
        {
            return _adapter as IMultiFrameImage;
        }

        #endregion

        private readonly Border _pictureHost;
        private Grid _frameHost;

        /// <summary>
        /// Private, and the only public constructor calls it and then sets Source, so construction
        /// always assigns Source.
        /// </summary>
        private Picture()
        {
            // 考虑到剪切形状最外层可能出现锯齿，做特殊处理。
            var host = new Grid();
            _pictureHost = new Border();
            host.Children.Add(_pictureHost);
            Child = host;
            // Bounds and rotation changes reapply the effect, except during a transform (see
            // RefreshEffect).
            BoundsChanged += (s,e)=>RefreshEffect();
            Rotated += (s, e)=> RefreshEffect();
        }

        public Picture([NotNull] string fileName) : this()
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));

            // GetFullPath makes a relative name absolute, which the absolute Uri needs.
            Source = new Uri(System.IO.Path.GetFullPath(fileName), UriKind.Absolute);
        }

        #region Save

        public PictureSaveInfo GetSaveInfo()
        {
            // The viewbox is saved in pixels as a region matching the clip shape: a rectangle, an
            // inscribed ellipse, or null for other shapes.
            var info = new PictureSaveInfo
            {
                Source = (Sytazo.Storage.Standard.Uri)Source,
                PictureName = FileName,
                Alpha = Alpha,
                ViewBoxRect = Viewbox.ToRegion(ClippingShape),
                Style = new PictureStyleSaveInfo
                {
                    PictureStyleType = PictureStyleType
                },
            };
            // The adapter may add its own fields once the common ones are filled.
            _adapter.AppendSaveInfo(info);
            return info;
        }

        public void SetSaveInfo(PictureSaveInfo info)
        {
            var source = info.Source.Value;

            string sourcePath = info.Source?.Value;
            if (!string.IsNullOrEmpty(sourcePath))
            {

                var ext = System.IO.Path.GetExtension(sourcePath);
                // Extension missing or not registered: if the factory may still read the file, it
                // is copied to a png-named sibling and that copy is loaded; otherwise the file is
                // rejected.
                if (string.IsNullOrEmpty(ext) || !_factory.IsRegistered(ext))
                {
                    // 当导入文档的后缀不被支持，但可读取时，例如：whiteboardfile
                    if (_factory.MaySupport(ext))
                    {
                        // E.g. board.xyz becomes board.xyz.png; if that already exists, a new
                        // GUID-named png in the same directory avoids overwriting it.
                        source = sourcePath + ".png";
                        if (File.Exists(source))
                        {
                            source = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sourcePath) ?? string.Empty, Guid.NewGuid().ToString("N") + ".png");
                        }
                        if (File.Exists(info.Source.Value))
                        {
                            File.Copy(info.Source.Value, source);
                        }
                        else
                        {
                            throw new FileNotFoundException("File not found when setting picture save info.", info.Source.Value);
                        }
                    }
                    else
                    {
                        throw new NotSupportedException($"Unsupported image file found when loading {sourcePath}.");
                    }
                }
            }

            // The Source setter creates the adapter, so it must run before alpha, viewbox, style
            // and adapter data, which all need one.
            Source = new Uri(source, UriKind.Absolute);
            CheckSource();
            FileName = info.PictureName;
            Alpha = info.Alpha;
            // Converted back through OriginalSize, which exists only after Source is set.
            this.SetViewBoxRectByRegion(info.ViewBoxRect);
            if (info.Style != null)
            {
                PictureStyleType = info.Style.PictureStyleType;
            }
            // Adapter-specific data is applied last, over the common state.
            _adapter.ApplySaveInfo(info);
        }

        #endregion

        #region ITransformSensitive

        /// <summary>
        /// True between TransformStarted and TransformCompleted; RefreshEffect does nothing
        /// meanwhile.
        /// </summary>
        private bool _isTransforming;

        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {
            _isTransforming = true;
            // Rotation, scaling, manual and manipulate transforms remove the effect for their
            // duration; other behaviors leave it in place.
            if (args.PrimaryBehavior.IsRotation()
                || args.PrimaryBehavior.IsScaling()
                || args.PrimaryBehavior == TransformBehavior.Manual
                || args.PrimaryBehavior == TransformBehavior.Manipulate)
            {
                this.ElementEffect?.RemoveEffect();
            }
        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {
            _isTransforming = false;
            if (args.PrimaryBehavior.IsRotation()
                || args.PrimaryBehavior.IsScaling()
                || args.PrimaryBehavior == TransformBehavior.Manual
                || args.PrimaryBehavior == TransformBehavior.Manipulate)
            {
                // The same set of behaviors as in TransformStarted restores the effect.
                this.ElementEffect?.SetEffect();
            }
        }

        private void RefreshEffect()
        {
            if (_isTransforming)
            {
                return;
            }
            this.ElementEffect?.SetEffect();
        }

        #endregion
    }
}
