/*
 * Distinguishes media that has only video, only audio, or both.
 */
namespace Sytazo.Paint
{
    public enum MediaType
    {
        OnlyVideo,
        OnlyAudio,
        VideoAndAudio
    }
}
