/*
 * Choices of how much animation to apply: none, opacity only, or all.
 */
namespace Sytazo.DordaVan.Explorer
{
    public enum AnimationType
    {
        None,
        OnlyOpacity,
        All
    }
}
