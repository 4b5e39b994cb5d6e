/*
 * Four axis-aligned directions in which parts are laid out.
 */
namespace Sytazo.Paint.Framework.Partial
{
    public enum LayoutDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
