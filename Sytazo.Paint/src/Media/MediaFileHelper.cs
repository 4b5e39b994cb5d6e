using System.IO;
using System.Text;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// Reads facts about a media file straight from its container.
    /// </summary>
    internal static class MediaFileHelper
    {
        /// <summary>
        /// The clockwise rotation, 0, 90, 180 or 270 degrees, that the first video track of an
        /// MP4 or QuickTime file asks for in its track header; 0 for any other file.
        /// </summary>
        public static Task<int> GetVideoNaturalRotationAsync(string filePath)
        {
            return Task.Run(() =>
            {
                using var stream = File.OpenRead(filePath);
                using var reader = new BinaryReader(stream);
                return ReadRotation(reader, stream.Length) ?? 0;
            });
        }

        private static int? ReadRotation(BinaryReader reader, long end)
        {
            var stream = reader.BaseStream;
            while (stream.Position + 8 <= end)
            {
                var start = stream.Position;
                long size = ReadUInt32(reader);
                var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                if (size == 1)
                {
                    size = (long)ReadUInt64(reader);
                }
                else if (size == 0)
                {
                    size = end - start;
                }

                if (size < 8 || start + size > end)
                {
                    return null;
                }

                if (type is "moov" or "trak")
                {
                    if (ReadRotation(reader, start + size) is { } rotation)
                    {
                        return rotation;
                    }
                }
                else if (type == "tkhd" && ReadTrackRotation(reader) is { } trackRotation)
                {
                    return trackRotation;
                }

                stream.Position = start + size;
            }

            return null;
        }

        /// <summary>
        /// Null for a track without a picture (a sound track has width and height 0).
        /// </summary>
        private static int? ReadTrackRotation(BinaryReader reader)
        {
            var version = reader.ReadByte();
            reader.ReadBytes(3);
            // times, track id, reserved and duration, then reserved, layer, group, volume, reserved
            reader.ReadBytes(version == 1 ? 32 : 20);
            reader.ReadBytes(16);
            var matrix = new double[9];
            for (var i = 0; i < 9; i++)
            {
                matrix[i] = (int)ReadUInt32(reader) / 65536.0;
            }

            var width = ReadUInt32(reader);
            var height = ReadUInt32(reader);
            if (width == 0 || height == 0)
            {
                return null;
            }

            var degrees = Math.Atan2(matrix[1], matrix[0]) * 180 / Math.PI;
            return ((int)Math.Round(degrees / 90) * 90 + 360) % 360;
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            var bytes = reader.ReadBytes(4);
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }

        private static ulong ReadUInt64(BinaryReader reader) => (ulong)ReadUInt32(reader) << 32 | ReadUInt32(reader);
    }
}
