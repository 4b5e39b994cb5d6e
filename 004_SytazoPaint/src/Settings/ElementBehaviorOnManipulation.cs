/*
 * Chooses whether a manipulation acts on nothing, on the element or on the slide.
 */
namespace Sytazo.Paint.Settings
{
    public enum ElementBehaviorOnManipulation
    {
        None,
        ElementManipulation,
        SlideManipulation
    }
}
