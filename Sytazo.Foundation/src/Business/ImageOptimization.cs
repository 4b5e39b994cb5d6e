using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.EasiNote.Business.Services
{
    /// <summary>
    /// Keeps the pictures put on the board no larger than the screen needs.
    /// </summary>
    public static class ImageOptimization
    {
        /// <summary>
        /// A picture larger than the primary screen (in pixels) is scaled down to fit it and saved as a PNG in the
        /// folder, whose path is returned; a smaller one keeps its path.
        /// </summary>
        public static string Optimization(string path, string folder)
        {
            var frame = BitmapFrame.Create(new Uri(Path.GetFullPath(path)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            var scale = Math.Min(SystemParameters.PrimaryScreenWidth / frame.PixelWidth, SystemParameters.PrimaryScreenHeight / frame.PixelHeight);
            if (scale >= 1)
            {
                return path;
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new TransformedBitmap(frame, new ScaleTransform(scale, scale))));
            var optimized = Path.Combine(folder, Guid.NewGuid() + ".png");
            using (var stream = File.Create(optimized))
            {
                encoder.Save(stream);
            }
            return optimized;
        }
    }
}
