// Stand-in for MediaInfoWrapper, the wrapper over the native MediaInfo library, which cannot be had here.
// It hands on to the served TagLibSharp: a file in which TagLib finds a video gives its length and frame size;
// one that TagLib cannot read has no streams, and Sytazo.Paint's video falls back to Sytazo.MediaUtility's media helper.
using System;
using TagLib;

namespace MediaInfo
{
    public class MediaInfoWrapper
    {
        public MediaInfoWrapper(string filePath, object logger)
        {
            try
            {
                using (var file = TagLib.File.Create(filePath))
                {
                    var properties = file.Properties;
                    if ((properties.MediaTypes & MediaTypes.Video) != 0)
                    {
                        BestVideoStream = new VideoStream(properties.Duration, properties.VideoWidth, properties.VideoHeight);
                    }
                }
            }
            catch (UnsupportedFormatException)
            {
            }
            catch (CorruptFileException)
            {
            }
        }

        public bool HasVideo => BestVideoStream != null;

        public VideoStream BestVideoStream { get; }
    }

    public class VideoStream
    {
        public VideoStream(TimeSpan duration, int width, int height)
        {
            Duration = duration;
            Width = width;
            Height = height;
        }

        public TimeSpan Duration { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
