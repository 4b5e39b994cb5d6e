/*
 * Plays or stops an image that has several frames.
 */
namespace Sytazo.Paint.Images
{
    public interface IMultiFrameImage
    {
        void Play();
        void Stop();
    }
}
