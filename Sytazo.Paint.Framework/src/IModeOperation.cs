/*
 * Base for mode operations, giving each one a settable current slide.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeOperation
    {
        Slide CurrentSlide { get; set; }
    }
}
