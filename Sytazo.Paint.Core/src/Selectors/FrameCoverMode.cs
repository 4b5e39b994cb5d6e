/*
 * Defines three cover modes for a frame: None, Rim or Body.
 */
namespace Sytazo.Paint.Selectors
{
    public enum FrameCoverMode
    {
        None,
        Rim,
        Body
    }
}
