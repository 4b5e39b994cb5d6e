/*
 * Extension method that points a Picture at an image URI. A local file is used in place; anything
 * else is first downloaded to the given local file. After the source changes, the viewbox is reset
 * to the whole image and, unless fillBounds is false, the bounds are refit with
 * Geometry2D.FillInto starting from the old top-left corner.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Windows.Mathematics.Geometries;
using System;
using System.Windows;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 提供异步加载图片的功能并插入图片缓存系统。
    /// </summary>
    public static class PictureAsyncLoader
    {
        public static async Task LoadAsync(
            [NotNull] this Picture picture,
            [NotNull] Uri source,
            [NotNull] string localFileName,
            bool fillBounds = true)
        {
            if (picture == null) throw new ArgumentNullException(nameof(picture));
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (localFileName == null) throw new ArgumentNullException(nameof(localFileName));

            // Made absolute so the file URI built from it after the download is valid.
            localFileName = Path.GetFullPath(localFileName);

            // In this branch localFileName is ignored. If the picture's current source resolves to
            // the same full path, its source, viewbox and bounds stay as they are.
            if (source.IsFile)
            {
                string sourcePath = source.LocalPath;
                if (!File.Exists(sourcePath))
                    throw new FileNotFoundException(
                        "Specified source is a local file path but file is not found.", sourcePath);

                // 如果根本没变，那就不用做任何事。
                if (Path.GetFullPath(picture.Source.LocalPath) != sourcePath)
                    ReplaceSourceWithFillingBounds(picture, new Uri(sourcePath, UriKind.Absolute)!, fillBounds);

                Log.Debug($"[Picture] Id：{picture.Id}， IsDownloading={false}: {source.OriginalString}");
                return;
            }

            // Captured before the download so the completion log reports this picture's id.
            string? id = picture.Id;

            // 非本地文件，则下载到指定的本地文件。
            using (WebClient client = new WebClient())
            {
                client.DownloadFileCompleted += (sender, args) =>
                {
                    Log.Info($"[Picture] Id：{id}， DownloadCompleted -> {source.OriginalString}。");
                };
                // The old file is deleted first on a pool thread. If the download then fails, the
                // exception propagates, the old file is already gone, and the picture keeps its
                // previous source.
                if (File.Exists(localFileName))
                    await Task.Run(() => File.Delete(localFileName));
                await client.DownloadFileTaskAsync(source, localFileName);
            }

            ReplaceSourceWithFillingBounds(picture, new Uri(localFileName, UriKind.Absolute)!, fillBounds);
        }

        private static void ReplaceSourceWithFillingBounds(Picture picture, Uri source, bool fillBounds)
        {
            // Read before Source changes, because the new bounds are fitted against the old ones.
            Rect oldBounds = picture.Bounds;
            picture.Source = source;
            picture.Viewbox = new Rect(0, 0, picture.OriginalSize.Width, picture.OriginalSize.Height);
            if (fillBounds)
            {
                Size size = picture.OriginalSize;
                // For example, old bounds (10,20,100,50) with a 400×300 image give
                // (10,20,400,300), which FillInto then fits into (10,20,100,50).
                Rect initialBounds = new Rect(oldBounds.Left, oldBounds.Top, size.Width, size.Height);
                picture.Bounds = Geometry2D.FillInto(initialBounds, oldBounds);
            }
        }
    }
}
