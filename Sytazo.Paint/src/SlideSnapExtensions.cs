/*
 * Renders a slide to an image file, with the encoder chosen from the path's file name. Each public
 * overload first lays out the slide with UpdateLayout, computes a scale where a target size is
 * given, and hands a capture callback to Slide.UseReloadedElements. The callbacks either render
 * the slide itself at a derived pixel size, or paint it, or the area its elements cover, through a
 * VisualBrush into a Border sized to the image. Every capture ends with TriggerGc, which shares
 * one static counter across all calls.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Reflection;
using Sytazo.Windows;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.Media.Imaging;

namespace Sytazo.Paint {
    public static class SlideSnapExtensions {
        /// <summary>
        /// Counts captures for TriggerGc across every call in the process.
        /// </summary>
        private static int count = 0;
        private const int triggerGcInterval = 6;

        public static void TakeSlide(this Slide slide, string path) {
            slide.TakeSlide(x => {
                x.TakeSlidePrivate(path, ImageFormat.FromFileName(path));
            });
        }

        public static void TakeSlide(this Slide slide, string path, double snapWidth) {
            slide.TakeSlide(snapWidth, x => {
                x.TakeSlidePrivate(path, ImageFormat.FromFileName(path), snapWidth);
            });
        }

        public static void TakeSlide(this Slide slide, string path, Size imagePixelSize, Stretch stretch, Color? backgroundColor = null) {
            slide.TakeSlide(imagePixelSize, x => {
                x.TakeSlidePrivate(path, ImageFormat.FromFileName(path), imagePixelSize, stretch,
                    backgroundColor ?? Colors.Transparent);
            });
        }

        public static void TakeSlideWithElements(this Slide slide, string path, Size size) {
            slide.TakeSlide(size, x => {
                x.TakeSlideWithElementsPrivate(path, ImageFormat.FromFileName(path), size);
            });
        }

        /// <summary>
        /// 让指定 <paramref name="slide"/> 重载所有元素，进行布局，并且调用指定回调方法 <paramref name="action"/>。
        /// </summary>
        private static void TakeSlide(this Slide slide, Action<Slide> action) {
            UpdateLayout(slide);
            slide.UseReloadedElements(action);
        }

        /// <summary>
        /// 让指定 <paramref name="slide"/> 重载所有元素，更改缩放比例，进行布局，并且调用指定回调方法 <paramref name="action"/>。
        /// </summary>
        private static void TakeSlide(this Slide slide, double desiredSlideWidth, Action<Slide> action) {
            UpdateLayout(slide);
            // For a 960-wide slide and a desiredSlideWidth of 1920, the scale is 2.
            double scale = desiredSlideWidth / slide.RenderSize.Width;
            slide.UseReloadedElements(scale, action);
        }

        /// <summary>
        /// 让指定 <paramref name="slide"/> 重载所有元素，更改缩放比例，进行布局，并且调用指定回调方法 <paramref name="action"/>。
        /// </summary>
        private static void TakeSlide(this Slide slide, Size desiredSlideSize, Action<Slide> action) {
            UpdateLayout(slide);
            // The larger ratio is taken so the scaled slide reaches both target dimensions: a
            // 1280x720 slide for 640x640 gives max(0.5, 0.889) = 0.889.
            double scale = Math.Max(desiredSlideSize.Width / slide.RenderSize.Width, desiredSlideSize.Height / slide.RenderSize.Height);
            slide.UseReloadedElements(scale, action);
        }

        private static void TakeSlidePrivate(this Slide slide, string path, ImageFormat format) {
            // Renders at the slide's own rounded size and 96 DPI, which is one pixel per
            // device-independent unit; FileMode.Create replaces an existing file.
            int width = (int)Math.Round(slide.RenderSize.Width);
            int height = (int)Math.Round(slide.RenderSize.Height);
            using (FileStream stream = new FileStream(path, FileMode.Create)) {
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(slide);
                BitmapEncoder encoder = format.CreateEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                encoder.Save(stream);
            }
            TriggerGc();
        }

        private static void TakeSlidePrivate(this Slide slide, string path, ImageFormat format, double snapWidth) {
            int slideWidth = (int)Math.Round(slide.RenderSize.Width);
            // The height keeps the slide's aspect ratio: 1280x720 with a snapWidth of 640 gives
            // round(720 * 640 / 1280) = 360.
            int pixelHeight = (int)Math.Round(((int)Math.Round(slide.RenderSize.Height)) * snapWidth / slideWidth);
            int pixelWidth = (int)Math.Round(snapWidth);
            var renderTargetBitmap = CreateScaledSlideBitmap(slide, pixelWidth, pixelHeight);

            // The rendered bitmap is encoded in the target format into memory, decoded back at the
            // exact pixel size, and frozen before it is saved.
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.DecodePixelWidth = pixelWidth;
            bitmapImage.DecodePixelHeight = pixelHeight;
            bitmapImage.StreamSource = renderTargetBitmap.ToMemoryStream(format);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            bitmapImage.SaveToFile(path, true);
            TriggerGc();
        }


        private static void TakeSlidePrivate(this Slide slide, string path, ImageFormat format, Size imageSize, Stretch stretch, Color backgroundColor) {
            if (stretch == Stretch.Fill) {
                // 拉伸铺满有损，但此方法有较低 GPU 资源消耗。
                TakeSlideFillPrivate(slide, path, format, imageSize);
            } else {
                // 非拉伸铺满的各种填充模式，无损，但消耗更高的 GPU 资源。
                TakeSlideInNonFillStretchPrivate(slide, path, format, imageSize, stretch, backgroundColor);
            }
        }

        private static void TakeSlideFillPrivate(this Slide slide, string path, ImageFormat format, Size imageSize) {
            // Both dimensions come from imageSize independently, so the slide is stretched to that
            // size regardless of its aspect ratio.
            int pixelWidth = (int)Math.Round(imageSize.Width);
            int pixelHeight = (int)Math.Round(imageSize.Height);
            var renderTargetBitmap = CreateScaledSlideBitmap(slide, pixelWidth, pixelHeight);
            renderTargetBitmap.Render(slide);

            BitmapEncoder encoder = ImageFormat.Png.CreateEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.DecodePixelWidth = pixelWidth;
            bitmapImage.DecodePixelHeight = pixelHeight;
            bitmapImage.StreamSource = renderTargetBitmap.ToMemoryStream(format);
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            bitmapImage.SaveToFile(path, true);
            TriggerGc();
        }

        private static void TakeSlideInNonFillStretchPrivate(this Slide slide, string path, ImageFormat format, Size imageSize, Stretch stretch, Color backgroundColor) {
            int width = (int)Math.Round(slide.RenderSize.Width);
            int height = (int)Math.Round(slide.RenderSize.Height);
            int imageWidth = (int)Math.Round(imageSize.Width);
            int imageHeight = (int)Math.Round(imageSize.Height);
            // The slide is painted through a VisualBrush onto a rectangle of its own size. The
            // Viewbox then scales that rectangle according to stretch, over a background of
            // backgroundColor.
            var border = new Border {
                Child = new Viewbox {
                    Stretch = stretch,
                    Child = new Rectangle {
                        Width = width,
                        Height = height,
                        Fill = new VisualBrush(slide) {
                            Viewbox = new Rect(0, 0, width, height),
                            ViewboxUnits = BrushMappingMode.Absolute
                        }
                    },
                }, Background = new SolidColorBrush(backgroundColor)
            };

            // Arranging at imageSize from the origin gives the tree its final size before it is
            // rendered at 96 DPI into an image of the rounded size.
            border.Arrange(new Rect(imageSize));
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(imageWidth, imageHeight, 96.0, 96.0, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(border);
            renderTargetBitmap.SaveToFile(format, path, true);
            TriggerGc();
        }

        private static void TakeSlideWithElementsPrivate(this Slide slide, string path, ImageFormat format, Size imageSize) {
            // A default size of 0x0 falls back to the parent Board's SlideSize, or to the
            // SlideSizeProperty default when the slide is not on a Board.
            if (imageSize == default) {
                imageSize = (slide.Parent as Board)?.SlideSize ?? (Size)Board.SlideSizeProperty.DefaultMetadata.DefaultValue;
            }
            Rect r1 = new Rect(new Point(), new Point(slide.Width, slide.Height));
            Rect r2 = Geometry2D.UnionRect(slide.Elements.Select(temp => temp.Outline.GetExternalBounds(true)));
            var size = imageSize;
            Rect inflated = r1;
            inflated.Inflate(new Size(5, 5));
            // When every element lies within the slide enlarged by 5 units on each side, or there
            // are no elements, only the slide area is captured.
            if (inflated.Contains(r2) || r2.IsEmpty) {
                r2 = r1;
            } else {
                // Otherwise the area is widened symmetrically to at least the slide's width and
                // height, then padded by 1/64 on each side. For a 1000x600 slide with elements at
                // (-200,100,1400,300), the area becomes (-200,-50,1400,600) and then
                // (-221.875,-59.375,1443.75,618.75).
                if (r2.Width < slide.Width) {
                    r2.Inflate((slide.Width - r2.Width) / 2, 0);
                }
                if (r2.Height < slide.Height) {
                    r2.Inflate(0, (slide.Height - r2.Height) / 2);
                }
                r2.Inflate(new Size(r2.Width / 64, r2.Height / 64));
            }
            // The brush paints the slide's Canvas property, read by reflection, cropped to r2.
            // With the default Fill stretch, that area is stretched to the image size whatever its
            // aspect ratio.
            var visualBrush = new VisualBrush((UIElement)Reflector.GetProperty(slide, "Canvas")) {
                Viewbox = r2,
                ViewboxUnits = BrushMappingMode.Absolute
            };
            var border = new Border {
                Child = new Rectangle {
                    Fill = visualBrush,
                    Width = size.Width,
                    Height = size.Height,
                },
                Background = slide.GetBackgroundBrush(),
            };
            border.Arrange(new Rect(size));
            RenderTargetBitmap target = new RenderTargetBitmap((int)(size.Width), (int)(size.Height), 96.0, 96.0, PixelFormats.Pbgra32);
            target.Render(border);
            target.SaveToFile(format, path, true);
            TriggerGc();
        }

        private static RenderTargetBitmap CreateScaledSlideBitmap(Slide slide, int pixelWidth, int pixelHeight) {
            // The DPI scales with the ratio so the slide's device-independent size maps onto the
            // pixel size. A 1280-wide slide at 640 pixels gives scaleX 0.5 and 48 DPI, and 1280 *
            // 48 / 96 = 640.
            double scaleX = pixelWidth / slide.RenderSize.Width;
            double scaleY = pixelHeight / slide.RenderSize.Height;
            double dpiX = 96.0 * scaleX;
            double dpiY = 96.0 * scaleY;

            var renderTargetBitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(slide);
            BitmapEncoder encoder = ImageFormat.Png.CreateEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            return renderTargetBitmap;
        }

        private static void TriggerGc() {
            // The counter wraps to 0 at int.MaxValue, and only every sixth call (6, 12, ...) goes
            // on to collect.
            count++;
            if (count >= int.MaxValue) {
                count = 0;
            }
            if (count % triggerGcInterval != 0) {
                return;
            }

            // Collection runs on the thread pool and is not awaited, so the capture returns
            // without blocking. The second Collect reclaims objects whose finalizers ran in
            // between.
            Task.Run(() => {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            });
        }

        private static void UpdateLayout(Slide slide) {
            // ActualWidth and ActualHeight are 0 before the first layout pass, so the declared
            // Width and Height are used instead; both are truncated to whole units.
            int width = (int)slide.ActualWidth;
            if (width == 0) {
                width = (int)slide.Width;
            }
            int height = (int)slide.ActualHeight;
            if (height == 0) {
                height = (int)slide.Height;
            }
            // Measure, Arrange and UpdateLayout give the slide and its elements a current
            // RenderSize, which the scale computations and the captures read.
            slide.Measure(new Size(width, height));
            slide.Arrange(new Rect(0, 0, width, height));
            slide.UpdateLayout();
            foreach (var element in slide.Elements) {
                element.UpdateLayout();
            }
        }

        [Obsolete("此方法的名称与其实际执行的功效不同，请使用更能表意的 TakeSlideWithElements 替代。\r\n或者，你本身就是希望只截 Slide，那么请换用其他重载（例如对于本方法，请在后面加上 Stretch 参数）。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void TakeSlide(this Slide slide, string path, Size size) {
            // Passes size.Width as the desired slide width, so the scale is size.Width divided by
            // the slide's RenderSize width; it then captures the element area as
            // TakeSlideWithElements does.
            slide.TakeSlide(size.Width, x => {
                x.TakeSlideWithElementsPrivate(path, ImageFormat.FromFileName(path), size);
            });
        }

    }
}
