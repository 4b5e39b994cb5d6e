/*
 * Extension that points a Picture at a local file or at a downloaded copy of a remote image. A
 * file Uri must exist and replaces the source only when it differs from the current one. Any other
 * Uri is downloaded with WebClient to localFileName, deleting an existing file there first, and
 * the source is then switched to that file. Each switch resets the viewbox to the whole image and,
 * when fillBounds is set, refits the bounds.
 */
using Sytazo.IO;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Windows.Media.Imaging;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace Sytazo.Paint.Images
{
    public static class PictureAsyncLoader
    {
        public static async Task LoadAsync([NotNull] this Picture picture, [NotNull] Uri source, [NotNull] string localFileName, bool fillBounds = true)
        {
            if (picture == null)
                throw new ArgumentNullException(nameof(picture));
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (localFileName == null)
                throw new ArgumentNullException(nameof(localFileName));

            // Normalised so the download target and the Uri built from it are absolute.
            localFileName = Path.GetFullPath(localFileName);
            if (source.IsFile)
            {
                var fileName = source.LocalPath;
                if (!File.Exists(fileName))
                    throw new FileNotFoundException("Specified source is a local file path but file is not found.", fileName);
                // Switches only when the current source's full path differs from the requested
                // path.
                if (Path.GetFullPath(picture.Source.LocalPath) != fileName)
                    ReplaceSourceWithFillingBounds(picture, new Uri(fileName, UriKind.Absolute), fillBounds);
                Log.Debug($"[Picture] Id：{picture.Id}， IsDownloading={false}: {source.OriginalString}");
            }
            else
            {
                var pictureId = picture.Id;
                using (var client = new WebClient())
                {
                    client.DownloadFileCompleted += (sender, args) =>
                    {
                        Log.Info($"[Picture] Id：{pictureId}， DownloadCompleted -> {source.OriginalString}。");
                    };
                    if (File.Exists(localFileName))
                        await Task.Run(() => File.Delete(localFileName));
                    await client.DownloadFileTaskAsync(source, localFileName);

                }

                ReplaceSourceWithFillingBounds(picture, new Uri(localFileName, UriKind.Absolute), fillBounds);
            }
        }

        private static void ReplaceSourceWithFillingBounds(Picture picture, Uri source, bool fillBounds)
        {
            var oldBounds = picture.Bounds;
            picture.Source = source;
            // Whole new image in pixels.
            picture.Viewbox = new Rect(0, 0, picture.OriginalSize.Width, picture.OriginalSize.Height);
            if (fillBounds)
            {
                var adapterSize = picture.OriginalSize;
                // A rectangle at the old top-left with the image's natural size is fitted into the
                // old bounds by Geometry2D.FillInto.
                var windowBounds = new Rect(oldBounds.Left, oldBounds.Top, adapterSize.Width, adapterSize.Height);
                picture.Bounds = Geometry2D.FillInto(windowBounds, oldBounds);
            }
        }
    }
}
