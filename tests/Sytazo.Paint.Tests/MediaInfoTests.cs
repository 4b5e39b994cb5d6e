using System.IO;
using System.Text;
using MediaInfo;
using Xunit;

namespace Sytazo.Paint.Media.Tests;

public class MediaInfoTests
{
    private static byte[] Chunk(string id, params byte[][] content)
    {
        var body = content.SelectMany(x => x).ToArray();
        return Encoding.ASCII.GetBytes(id).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
    }

    private static byte[] List(string type, params byte[][] chunks) => Chunk("LIST", Encoding.ASCII.GetBytes(type), chunks.SelectMany(x => x).ToArray());

    private static byte[] Ints(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

    private static string Write(string extension, byte[] bytes)
    {
        var path = Path.Combine(Path.GetTempPath(), $"media-test-{Guid.NewGuid():N}{extension}");
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public void LengthAndFrameSizeAreReadFromTheVideoFile()
    {
        // An AVI of 75 frames at 40 ms a frame (3 s), 320 x 240: main header, one video stream header and its format.
        var mainHeader = Chunk("avih", Ints(40000, 0, 0, 0, 75, 0, 1, 0, 320, 240, 0, 0, 0, 0));
        var streamHeader = Chunk("strh", Encoding.ASCII.GetBytes("vidsDIB "), Ints(0, 0, 0, 1, 25, 0, 75, 0, 0, 0), new byte[8]);
        var format = Chunk("strf", Ints(40, 320, 240), BitConverter.GetBytes((short)1), BitConverter.GetBytes((short)24), Ints(0, 0, 0, 0, 0, 0));
        var avi = Chunk("RIFF", Encoding.ASCII.GetBytes("AVI "), List("hdrl", mainHeader, List("strl", streamHeader, format)), List("movi"));

        var info = new MediaInfoWrapper(Write(".avi", avi), null);

        Assert.True(info.HasVideo);
        Assert.Equal(TimeSpan.FromSeconds(3), info.BestVideoStream.Duration);
        Assert.Equal(320, info.BestVideoStream.Width);
        Assert.Equal(240, info.BestVideoStream.Height);
    }

    [Fact]
    public void AFileThatCannotBeReadHasNoVideo()
    {
        Assert.False(new MediaInfoWrapper(Write(".avi", Encoding.ASCII.GetBytes("just some text, no chunks")), null).HasVideo);
    }
}
