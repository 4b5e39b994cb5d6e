using NAudio.Wave;
using Sytazo.IO;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// NAudio's file reader (the decoder is chosen by extension) that reports what it opened to the
    /// adapter's log.
    /// </summary>
    internal class CustomAudioFileReader : AudioFileReader
    {
        public CustomAudioFileReader(string fileName, Action<LogLevel, string, Exception> log) : base(fileName)
        {
            log?.Invoke(LogLevel.Information, $"Opened {fileName}: {WaveFormat}, {TotalTime}", null);
        }
    }
}
