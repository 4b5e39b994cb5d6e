using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Sytazo.Paint.Images;

/// <summary>
/// WPF cannot decode Windows metafiles, so a WMF or EMF picture is drawn once into a PNG beside it
/// and the picture shows that.
/// </summary>
internal static class EnhancedGraphicsMetafile
{
    /// <summary>
    /// Returns the path of the PNG drawn from the metafile, at the metafile's own pixel size on a
    /// transparent background.
    /// </summary>
    public static string FixEnhancedGraphicsMetafile(string file)
    {
        var newName = GetNewName(file, ".png");
        using (var metafile = new Metafile(file))
        using (var bitmap = new Bitmap(Math.Max(1, metafile.Width), Math.Max(1, metafile.Height)))
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Transparent);
                graphics.DrawImage(metafile, 0, 0, bitmap.Width, bitmap.Height);
            }

            bitmap.Save(newName, ImageFormat.Png);
        }

        return newName;
    }

    /// <summary>
    /// A name beside the file with the given extension that no file has yet, e.g. "a.emf" gives
    /// "a.png", or "a (1).png" when that exists.
    /// </summary>
    public static string GetNewName(string file, string ext)
    {
        var directory = Path.GetDirectoryName(file) ?? string.Empty;
        var name = Path.GetFileNameWithoutExtension(file);
        var newName = Path.Combine(directory, name + ext);
        for (var i = 1; File.Exists(newName); i++)
        {
            newName = Path.Combine(directory, $"{name} ({i}){ext}");
        }

        return newName;
    }
}
