/*
 * Renders a slide to an image file in one of three ways: at its laid-out size, at a given width
 * with proportional height, or at a fixed size. The fixed-size form shows an area covering the
 * slide and all its elements. Each overload ends with TriggerGc, which counts snapshots in shared
 * static state and forces a full garbage collection on every sixth one. The first two overloads
 * lay the slide out through UpdateLayout before rendering.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Reflection;
using Sytazo.Windows;
using Sytazo.Windows.Media;
using Sytazo.Windows.Media.Imaging;
using CodeContract = System.Diagnostics.Contracts.Contract;

namespace Sytazo.Paint
{
    public static class SlideSnapExtensions
    {
        /// <summary>
        /// Number of snapshots between forced collections.
        /// </summary>
        private static readonly int TriggerGcSlides = 6;

        private static int _takeSlidesCount;

        // 将slide的外观作为位图保存到指定位置。
        public static void TakeSlide(this Slide slide, [NotNull] string path, ImageFormat format)
        {
            int width, height;
            UpdateLayout(slide, out width, out height);

            // FileMode.Create overwrites an existing file, and the stream is disposed after the
            // encoder writes to it.
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var image = new RenderTargetBitmap(width,height, 96, 96, PixelFormats.Pbgra32);
                image.Render(slide);

                var bitmapEncoder = format.CreateEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(image));
                bitmapEncoder.Save(stream);
            }

            TriggerGc();
        }



        // 将slide的外观作为位图保存到指定位置。该方法可保存给定宽度的图，高度按比例计算。
        public static void TakeSlide(this Slide slide,[NotNull] string path, ImageFormat format, double snapWidth)
        {
            int slideWidth;
            int slideHeight;
            UpdateLayout(slide, out slideWidth, out slideHeight);

            var renderTargetBitmap = new RenderTargetBitmap(
                slideWidth, slideHeight, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(slide);

            var bitmapEncoder = ImageFormat.Png.CreateEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

            // The full-size render is decoded again through BitmapImage at the target pixel size;
            // e.g. a 1920x1080 slide with snapWidth 640 gives 640x360, with any fraction
            // truncated.
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.DecodePixelWidth = (int)snapWidth;
            bitmapImage.DecodePixelHeight = (int)(slideHeight*snapWidth/slideWidth);
            
            bitmapImage.StreamSource = renderTargetBitmap.ToMemoryStream(format);
            bitmapImage.EndInit();
            // The image is frozen before saving, so it is read-only from then on.
            bitmapImage.Freeze();

            bitmapImage.SaveToFile(path, true); 

            TriggerGc();
        }



        // 将slide的外观作为图片保存到指定位置。
        public static void TakeSlide(this Slide slide,[NotNull] string path, Size size)
        {
            // An unset size falls back to 1280x720.
            if (size == default(Size))
            {
                size = new Size(1280, 720);
            }

            Rect slideBounds = new Rect(new Point(), new Point(slide.Width, slide.Height));
            Rect elementsBounds = slide.Elements.Select(x => x.TransformedBounds()).UnionRect();

            var virtualSize = size;

            var totalBounds = slideBounds;
            totalBounds.Inflate(new Size(5, 5));
            // Elements that stay within 5 units of the slide edge, or no elements at all, give the
            // plain slide area.
            if (totalBounds.Contains(elementsBounds) || elementsBounds.IsEmpty)
            {
                elementsBounds = slideBounds;
            }
            else
            {
                // Otherwise the area grows, centered, to at least the slide's size, then by 1/64
                // of its size on each side. Elements at (-100,0,400,300) on a 1280x720 slide first
                // become (-540,-210,1280,720), then (-560,-221.25,1320,742.5).
                if (elementsBounds.Width < slide.Width)
                {
                    elementsBounds.Inflate((slide.Width - elementsBounds.Width) / 2, 0);
                }
                if (elementsBounds.Height < slide.Height)
                {
                    elementsBounds.Inflate(0, (slide.Height - elementsBounds.Height) / 2);
                }
                elementsBounds.Inflate(new Size(elementsBounds.Width / 64, elementsBounds.Height / 64));
            }



            // The brush paints only the chosen area of the object returned by
            // GetProperty("Canvas"), stretched over the rectangle; the Border puts the slide's
            // Background behind it.
            VisualBrush backgroundVisualBrush = new VisualBrush((Visual)slide.GetProperty("Canvas"))
            {
                Viewbox = elementsBounds,
                ViewboxUnits = BrushMappingMode.Absolute
            };

            var border = new System.Windows.Controls.Border()
            {
                Child = new System.Windows.Shapes.Rectangle()
                {
                    Fill = backgroundVisualBrush,
                    Width = virtualSize.Width,
                    Height = virtualSize.Height,
                },
                Background = slide.Background
            };

            border.Arrange(new Rect(virtualSize));

            var boundsBitmap = new RenderTargetBitmap((int)virtualSize.Width, (int)virtualSize.Height, 96, 96, PixelFormats.Pbgra32);
            boundsBitmap.Render(border);   

            boundsBitmap.SaveToFile(ImageFormat.Jpg,path, true);

            TriggerGc();
        }      

        private static void TriggerGc()
        {
            _takeSlidesCount++;
            // Resets the counter before it can overflow.
            if (_takeSlidesCount >= int.MaxValue)
            {
                _takeSlidesCount = 0;
            }

            if (_takeSlidesCount % TriggerGcSlides != 0)
            {
                return;
            }
            // Collects, waits for finalizers, then collects again so that objects released by
            // finalizers are reclaimed as well.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        private static void UpdateLayout(Slide slide, out int width, out int height)
        {
            // ActualWidth and ActualHeight are zero before layout, so Width and Height are used
            // instead; the cast to int truncates.
            width = (int)slide.ActualWidth;
            if (width == 0)
            {
                width = (int)slide.Width;
            }
            height = (int)slide.ActualHeight;
            if (height == 0)
            {
                height = (int)slide.Height;
            }

            slide.Measure(new Size(width, height));
            slide.Arrange(new Rect(0, 0, width, height));
            slide.UpdateLayout();

            // Each element gets its own UpdateLayout call after the slide's.
            foreach (Element element in slide.Elements)
            {
                element.UpdateLayout();
            }
        }

    }
}
