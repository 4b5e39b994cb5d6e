// Stand-in for MediaInfoWrapper, the wrapper over the native MediaInfo library, which cannot be had here.
// It finds no streams in any file, so 014's video falls back to 024's media helper for its size and length.
using System;

namespace MediaInfo
{
    public class MediaInfoWrapper
    {
        public MediaInfoWrapper(string filePath, object logger)
        {
        }

        public bool HasVideo => false;

        public VideoStream BestVideoStream => null;
    }

    public class VideoStream
    {
        public TimeSpan Duration { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
