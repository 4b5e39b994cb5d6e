using System.IO;
using NAudio.Wave;
using Sytazo.IO;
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

        Assert.Equal(0, loop.Read(new byte[8], 0, 8));
    }

    [Fact]
    public void AudioFileReaderReadsTheFileAtItsVolumeAndLogsWhatItOpened()
    {
        var path = WriteWave(16384, 16384, 16384, 16384, 16384, 16384, 16384, 16384);
        var logged = new List<LogLevel>();
        using var reader = new CustomAudioFileReader(path, (level, message, exception) => logged.Add(level));

        Assert.Equal(TimeSpan.FromMilliseconds(1), reader.TotalTime);
        Assert.Equal(LogLevel.Information, Assert.Single(logged));

        var samples = new float[4];
        reader.Read(samples, 0, 4);
        Assert.All(samples, x => Assert.Equal(0.5f, x, 3));

        reader.Volume = 0.5f;
        reader.Read(samples, 0, 4);
        Assert.All(samples, x => Assert.Equal(0.25f, x, 3));
    }

    [Fact]
    public void AudioFileReaderRefusesAFileThatIsNoAudio()
    {
        var path = Path.Combine(Path.GetTempPath(), $"media-test-{Guid.NewGuid():N}.wav");
        File.WriteAllText(path, "not a wave file");

        Assert.ThrowsAny<Exception>(() => new CustomAudioFileReader(path, null));
    }
}
