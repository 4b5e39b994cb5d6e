using System;

namespace Sytazo.Paint.Media
{
    /// <summary>
    /// The players used when the application hands in no proxy of its own: WPF media for video and
    /// NAudio for sound. There is no DirectShow renderer here, so the VMR9 choice has no effect.
    /// </summary>
    public class MediaProxy : IMediaProxy
    {
        public IMediaAdapter GetMediaAdapter() => new MediaElementAdapter();

        public IMediaAdapter GetMediaAdapter(Uri file, bool useVmr9) => new MediaElementAdapter();

        public IAudioMediaAdapter GetAudioMediaAdapter() => new NAudioMediaAdapter();
    }
}
