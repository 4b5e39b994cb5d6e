using NAudio.Wave;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// Plays its source over and over: at the end it starts again from the beginning, so the
    /// stream never ends.
    /// </summary>
    internal class LoopStream : WaveStream
    {
        private readonly WaveStream _source;

        public LoopStream(WaveStream source)
        {
            _source = source;
        }

        public override WaveFormat WaveFormat => _source.WaveFormat;

        public override long Length => _source.Length;

        public override long Position
        {
            get => _source.Position;
            set => _source.Position = value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var total = 0;
            while (total < count)
            {
                var read = _source.Read(buffer, offset + total, count - total);
                if (read == 0)
                {
                    // An empty source would loop forever without giving anything.
                    if (_source.Position == 0)
                    {
                        break;
                    }

                    _source.Position = 0;
                }

                total += read;
            }

            return total;
        }
    }
}
