/*
 * Converts between WPF visuals, brushes, BitmapSource, GDI+ images, memory streams and files. The
 * render paths draw into a RenderTargetBitmap and freeze it. The GDI+ conversions go through PNG
 * bytes in a MemoryStream in both directions. Saving encodes a single frame with an ImageFormat
 * encoder, which is either given or chosen from the file extension.
 */
using System.IO;
using Drawing = System.Drawing;

namespace Sytazo.Windows.Media.Imaging;

/// <summary>
///     WPF 位图、GDI+ 位图、可视对象之间的转换与保存。
/// </summary>
public static class ImagingExtensions
{
    /// <summary>
    ///     以 96 DPI 把可视对象渲染为位图；UIElement 取其呈现尺寸，其它可视对象取其内容边界。
    /// </summary>
    public static BitmapSource ToImageSource(this Visual visual)
        => visual.ToImageSource(visual is UIElement element ? element.RenderSize : VisualTreeHelper.GetDescendantBounds(visual).Size);

    /// <summary>
    ///     以 96 DPI 把可视对象渲染为指定尺寸的位图。
    /// </summary>
    public static BitmapSource ToImageSource(this Visual visual, Size size)
    {
        // Sizes are rounded up and kept to at least 1 pixel, because RenderTargetBitmap rejects a
        // zero width or height. A width of 10.2 gives 11, and a width of 0 gives 1.
        var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)),
            96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    ///     把画刷按指定尺寸和 DPI 填充为位图。
    /// </summary>
    public static BitmapSource ToImageSource(this Brush brush, Size size, double dpiX, double dpiY)
    {
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
        {
            // The size is in WPF units, and the rectangle starts at the origin.
            dc.DrawRectangle(brush, null, new Rect(size));
        }

        // The pixel count grows with DPI: a width of 100 units at a dpiX of 192 gives 200 pixels.
        var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * dpiX / 96), (int)Math.Ceiling(size.Height * dpiY / 96),
            dpiX, dpiY, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    ///     把 GDI+ 图像转换为 WPF 位图。
    /// </summary>
    public static BitmapSource ToImageSource(this Drawing.Image image) => image.ToBitmapImage();

    /// <summary>
    ///     把 GDI+ 图像以 PNG 编码后读为 WPF 位图。
    /// </summary>
    public static BitmapImage ToBitmapImage(this Drawing.Image image)
    {
        var stream = new MemoryStream();
        image.Save(stream, Drawing.Imaging.ImageFormat.Png);
        // The stream is rewound so that the decoder reads from the first byte.
        stream.Position = 0;
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        // OnLoad reads the whole stream during EndInit, so the bitmap no longer needs the stream
        // afterwards.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.StreamSource = stream;
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>
    ///     把 WPF 位图转换为 GDI+ 位图。
    /// </summary>
    public static Drawing.Bitmap ToBitmap(this BitmapSource source)
    {
        using var stream = source.ToMemoryStream(ImageFormat.Png);
        // A GDI+ bitmap created from a stream needs that stream for its whole life. Copying it
        // into a new Bitmap makes the result independent, so both usings can dispose their
        // objects.
        using var bitmap = new Drawing.Bitmap(stream);
        return new Drawing.Bitmap(bitmap);
    }

    /// <summary>
    ///     把位图按指定格式编码到内存流中，流位置在开头。
    /// </summary>
    public static MemoryStream ToMemoryStream(this BitmapSource source, ImageFormat? format = null)
    {
        // When no format is given, PNG is used.
        var encoder = (format ?? ImageFormat.Png).CreateEncoder();
        encoder.Frames.Add(BitmapFrame.Create(source));
        var stream = new MemoryStream();
        encoder.Save(stream);
        // The caller gets the stream at position 0 and owns it.
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    ///     按文件扩展名决定格式，把位图保存到文件。
    /// </summary>
    public static void SaveToFile(this BitmapSource source, string fileName, bool overwrite)
        => source.SaveToFile(ImageFormat.FromFileName(fileName), fileName, overwrite);

    /// <summary>
    ///     以指定格式把位图保存到文件；文件已存在且不允许覆盖时抛出 <see cref="IOException" />。
    /// </summary>
    public static void SaveToFile(this BitmapSource source, ImageFormat format, string fileName, bool overwrite)
    {
        var encoder = format.CreateEncoder();
        encoder.Frames.Add(BitmapFrame.Create(source));
        // CreateNew throws an IOException if the file exists, while Create replaces the file's
        // contents.
        using var stream = new FileStream(fileName, overwrite ? FileMode.Create : FileMode.CreateNew);
        encoder.Save(stream);
    }
}
