/*
 * MergeUp starts at one, so the zero default names no member.
 */
namespace Sytazo.Paint.Inks
{
    internal enum MergeDirection
    {
        MergeUp = 1,
        MergeDown,
        MergeUnknow
    }
}
