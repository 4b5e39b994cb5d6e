/*
 * Plain data holder for a media file's name, path, duration, raw width and height, and media type.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public class MediaDetail
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public Duration Duration { get; set; }

        public double RawWidth { get; set; }

        public double RawHeight { get; set; }

        public MediaType MediaType { get; set; }
    }
}
