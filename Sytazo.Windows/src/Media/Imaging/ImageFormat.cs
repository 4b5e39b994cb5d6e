/*
 * Defines a fixed set of five image formats. Each one pairs a name and its lowercase, dotted
 * extensions with a factory for a WPF bitmap encoder. The private constructor means the only
 * instances are the static properties. FromFileName finds a format by extension through All, and
 * CreateEncoder builds a new encoder on every call.
 */
using System.IO;

namespace Sytazo.Windows.Media.Imaging;

/// <summary>
///     表示一种图像文件格式及其编码器。
/// </summary>
public sealed class ImageFormat
{
    /// <summary>
    /// A factory is stored instead of an encoder, so callers never share one encoder instance.
    /// </summary>
    private readonly Func<BitmapEncoder> _createEncoder;

    private ImageFormat(string name, Func<BitmapEncoder> createEncoder, params string[] extensions)
    {
        Name = name;
        Extensions = extensions;
        _createEncoder = createEncoder;
    }

    public static ImageFormat Png { get; } = new("Png", () => new PngBitmapEncoder(), ".png");
    public static ImageFormat Jpg { get; } = new("Jpg", () => new JpegBitmapEncoder(), ".jpg", ".jpeg", ".jpe", ".jfif");
    public static ImageFormat Bmp { get; } = new("Bmp", () => new BmpBitmapEncoder(), ".bmp", ".dib");
    public static ImageFormat Gif { get; } = new("Gif", () => new GifBitmapEncoder(), ".gif");
    public static ImageFormat Tiff { get; } = new("Tiff", () => new TiffBitmapEncoder(), ".tif", ".tiff");

    /// <summary>
    /// This field must come after the five properties, because static initializers run in text
    /// order and an earlier place would fill the array with nulls.
    /// </summary>
    private static readonly ImageFormat[] All = { Png, Jpg, Bmp, Gif, Tiff };

    /// <summary>
    ///     获取格式名称。
    /// </summary>
    public string Name { get; }

    /// <summary>
    ///     获取该格式的文件扩展名（小写，带点）。
    /// </summary>
    public IReadOnlyList<string> Extensions { get; }

    /// <summary>
    ///     按文件扩展名取格式。
    /// </summary>
    /// <exception cref="ImageFormatNotSupportedException">扩展名不是已知的图像格式。</exception>
    public static ImageFormat FromFileName(string fileName)
    {
        // "Photo.JPEG" gives ".jpeg", which matches Jpg. A name without an extension gives an
        // empty string, and a null name gives null; neither one matches, so the exception is
        // thrown.
        var extension = Path.GetExtension(fileName)?.ToLowerInvariant();
        return All.FirstOrDefault(x => x.Extensions.Contains(extension))
               ?? throw new ImageFormatNotSupportedException($"不支持扩展名为“{extension}”的图像格式。") { FileName = fileName };
    }

    /// <summary>
    ///     创建该格式的新编码器。
    /// </summary>
    public BitmapEncoder CreateEncoder() => _createEncoder();

    public override string ToString() => Name;
}
