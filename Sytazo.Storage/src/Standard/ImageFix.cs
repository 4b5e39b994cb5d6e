using System.Windows.Media.Imaging;

namespace Sytazo.Storage.Standard;

/// <summary>
///     图片读取的补救：文件被其他进程占用等 IO 错误时，改为共享读取整个文件到内存后再加载
/// </summary>
internal static class ImageFix
{
    public static bool TryFixImage(IOException exception, System.Uri uri, ref System.Windows.Media.ImageBrush image)
    {
        if (!uri.IsAbsoluteUri || !uri.IsFile || !File.Exists(uri.LocalPath)) return false;
        try
        {
            using var file = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite | FileShare.Delete);
            var memory = new MemoryStream();
            file.CopyTo(memory);
            memory.Position = 0;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = memory;
            bitmap.EndInit();
            image = new System.Windows.Media.ImageBrush(bitmap);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The file behind a bitmap loaded from a file stream, or null when it has none.
    /// </summary>
    public static string GetImageFilePath(this BitmapImage image)
    {
        return (image.StreamSource as FileStream)?.Name;
    }
}
