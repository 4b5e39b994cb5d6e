/*
 * Chooses whether an element is always selected or only when it is unselected.
 */
namespace Sytazo.Paint.Framework
{
    public enum ElementSelectionStrategy
    {
        SelectIfUnselected = 0,

        AlwaysSelect = 1,
    }
}
