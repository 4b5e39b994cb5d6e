using System;
using System.IO;
using System.Windows.Media.Imaging;
using Sytazo.EasiNote.Foundation.Services;

namespace Sytazo.EasiNote.Foundation.Extensions
{
    public static class BitmapSourceExtensions
    {
        /// <summary>
        /// Saves the bitmap as a PNG in the program's temp folder and returns the file's path.
        /// </summary>
        public static string AsResourceFilePath(this BitmapSource bitmap)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var path = Path.Combine(ServiceManager.AppPathService.TempFolder, Guid.NewGuid() + ".png");
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
            return path;
        }
    }
}
