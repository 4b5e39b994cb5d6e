/*
 * Tests LoopStream over wave files written to the temp folder. WriteWave stores raw 16-bit
 * samples, and each test reads through the loop to check that it wraps to the start of its source,
 * or gives nothing when the source is empty.
 */
using System.IO;
using NAudio.Wave;
using Sytazo.Paint.Media;
using Xunit;

namespace Sytazo.Paint.Media.Tests;

public class AudioStreamTests
{
    /// <summary>
    /// Writes a mono 16-bit wave file of 8000 Hz holding the given samples.
    /// </summary>
    private static string WriteWave(params short[] samples)
    {
        var path = Path.Combine(Path.GetTempPath(), $"media-test-{Guid.NewGuid():N}.wav");
        using (var writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
        {
            var bytes = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
            writer.Write(bytes, 0, bytes.Length);
        }

        return path;
    }

    [Fact]
    public void LoopStreamStartsAgainAtTheEndOfItsSource()
    {
        var path = WriteWave(100, 200, 300);
        using var source = new WaveFileReader(path);
        using var loop = new LoopStream(source);

        // The source holds 3 samples, which is 6 bytes. Asking for 12 bytes reads it once to the
        // end and once more from the start, giving 100, 200, 300 twice.
        var buffer = new byte[12];
        Assert.Equal(12, loop.Read(buffer, 0, 12));

        var samples = new short[6];
        Buffer.BlockCopy(buffer, 0, samples, 0, 12);
        Assert.Equal(new short[] { 100, 200, 300, 100, 200, 300 }, samples);
        Assert.Equal(source.Length, loop.Length);
    }

    [Fact]
    public void LoopStreamOverAnEmptySourceEnds()
    {
        var path = WriteWave();
        using var loop = new LoopStream(new WaveFileReader(path));

        // With no data to read, Read has to return 0 instead of wrapping forever.
        Assert.Equal(0, loop.Read(new byte[8], 0, 8));
    }
}
