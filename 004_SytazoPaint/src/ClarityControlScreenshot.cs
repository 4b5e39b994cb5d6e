/*
 * Renders a visual into a bitmap whose pixel size is its bounds scaled by Dpi.System over 96. It
 * can then rescale that bitmap to a requested size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 提供快捷的Control截图「清晰缩放」方法。
    /// </summary>
    public class ClarityControlScreenshot
    {
        /// <summary>
        /// 生成Control的指定大小截图。将默认DPI (96,96)的Control生成为指定大小的DPI (ACTUAL DPI) BitmapSource。
        /// </summary>
        /// <param name="visual">继承Visual的Control。</param>
        /// <param name="size">指定目标大小，使用空值时生成Visual的实际大小（即96 DPI 图像）。</param>
        /// <returns>生成的截图。</returns>
        public static BitmapSource ControlToBitmapSource(Visual visual, Size size = default(Size))
        {
            //将Visual的大小转换到实际DPI
            var viewBounds = VisualTreeHelper.GetDescendantBounds(visual);
            // A visual 100 units wide at an X DPI of 144 gives 100 × 144 / 96 = 150 pixels.
            int width = (int)Math.Round(viewBounds.Width * Dpi.System.X / 96.0);
            int height = (int)Math.Round(viewBounds.Height * Dpi.System.Y / 96.0);
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(width, height,//指定DPI图像的宽度高度
                                            Dpi.System.X, Dpi.System.Y,//当前DPI转换到实际DPI
                                            PixelFormats.Pbgra32);
            renderTargetBitmap.Render(visual);
            //若需要重新指定大小，则创建RenderTargetBitmap的缩放图像并返回
            if (size == default(Size) || size.IsEmpty)
            {
                return renderTargetBitmap;
            }
            // Each scale factor is the target size over the pixel size, so a 150-pixel render
            // asked to be 300 wide is scaled by 2.
            return new TransformedBitmap(renderTargetBitmap, new ScaleTransform(size.Width / width, size.Height / height));
        }
    }
}
