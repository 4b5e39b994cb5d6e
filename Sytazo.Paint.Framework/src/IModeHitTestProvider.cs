/*
 * Exposes the slide and the element that a mode hit test works against.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeHitTestProvider
    {
        Slide Slide { get; }

        Element Element { get; }
    }
}
