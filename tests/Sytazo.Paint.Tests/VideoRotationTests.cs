/*
 * Tests MediaFileHelper.GetVideoNaturalRotationAsync on small MP4 files built in memory. Box
 * writes an ISO base media box as a big-endian size, a four-letter type and its body. TrackHeader
 * fills a tkhd box with a chosen matrix and size.
 */
using System.IO;
using System.Linq;
using System.Text;
using Sytazo.Paint.Media;
using Xunit;

namespace Sytazo.Paint.Media.Tests;

public class VideoRotationTests
{
    private static byte[] BigEndian(int value) => Enumerable.Reverse(BitConverter.GetBytes(value)).ToArray();

    private static byte[] Box(string type, params byte[][] content)
    {
        var body = content.SelectMany(x => x).ToArray();
        return BigEndian(8 + body.Length).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
    }

    /// <summary>
    /// A version 0 track header whose matrix turns by the given a, b, c, d (16.16 fixed point).
    /// </summary>
    private static byte[] TrackHeader(int a, int b, int c, int d, int width, int height)
    {
        // The matrix holds a, b, u, c, d, v, x, y, w. Entries a to d are 16.16 fixed point and w
        // is 2.30, so 1 << 30 stands for 1.
        var matrix = new[] { a, b, 0, c, d, 0, 0, 0, 1 << 30 }.SelectMany(BigEndian);
        // The zero bytes cover the version, the flags and the fields before the matrix. Width and
        // height are shifted into 16.16 fixed point.
        return Box("tkhd", new byte[4 + 20 + 16], matrix.ToArray(), BigEndian(width << 16), BigEndian(height << 16));
    }

    private static async Task<int> RotationOf(params byte[][] boxes)
    {
        var path = Path.Combine(Path.GetTempPath(), $"media-test-{Guid.NewGuid():N}.mp4");
        File.WriteAllBytes(path, boxes.SelectMany(x => x).ToArray());
        return await MediaFileHelper.GetVideoNaturalRotationAsync(path);
    }

    [Fact]
    public async Task RotationIsTakenFromTheVideoTrack()
    {
        const int one = 1 << 16;
        var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("isom"), new byte[4]);
        var sound = Box("trak", TrackHeader(0, -one, one, 0, 0, 0));
        var video = Box("trak", TrackHeader(0, one, -one, 0, 1920, 1080));

        // The first trak has zero size and the matrix that gives 270 in the next assert, yet 90 is
        // expected, so the sized track decides the result.
        Assert.Equal(90, await RotationOf(ftyp, Box("moov", sound, video)));
        Assert.Equal(270, await RotationOf(ftyp, Box("moov", Box("trak", TrackHeader(0, -one, one, 0, 640, 480)))));
        Assert.Equal(0, await RotationOf(ftyp, Box("moov", Box("trak", TrackHeader(one, 0, 0, one, 640, 480)))));
    }

    [Fact]
    public async Task AFileThatIsNoMp4HasNoRotation()
    {
        Assert.Equal(0, await RotationOf(Encoding.ASCII.GetBytes("just some text, no boxes at all")));
    }
}
