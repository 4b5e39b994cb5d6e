// Host stand-in for the shell objects of the dotnetCampus.WindowsAPICodePack.Shell package (not served),
// which wrap the Windows shell. The shell is not rebuilt: a shell object's thumbnail is empty (no
// picture), so callers fall back to showing none.
using System;
using System.Windows.Media.Imaging;

namespace dotnetCampus.WindowsAPICodePack.Shell
{
    /// <summary>
    /// A file or folder of the shell.
    /// </summary>
    public partial class ShellObject : IDisposable
    {
        /// <summary>The shell's thumbnail of the object.</summary>
        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Makes shell objects from paths.
    /// </summary>
    public static class ShellObjectExtensions
    {
        public static ShellObject CreateShellObjectFromPath(string path)
        {
            return new ShellObject();
        }
    }

    /// <summary>
    /// The thumbnail of a shell object. Without the Windows shell there is no picture: the bitmap is null.
    /// </summary>
    public class ShellThumbnail
    {
        /// <summary>Whether the shell may give an icon in place of a thumbnail.</summary>
        public ShellThumbnailFormatOption FormatOption { get; set; }

        /// <summary>The medium-size (96 x 96) thumbnail; null, as there is no shell to draw it.</summary>
        public BitmapSource MediumBitmapSource => null;
    }

    /// <summary>
    /// What the shell may give for a thumbnail.
    /// </summary>
    public enum ShellThumbnailFormatOption
    {
        /// <summary>A thumbnail, or the icon when the file has none.</summary>
        Default,
    }
}
