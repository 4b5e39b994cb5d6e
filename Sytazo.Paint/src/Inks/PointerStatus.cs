/*
 * Down, Move and Up take values one to three, so zero matches no member.
 */
namespace Sytazo.Paint.Inks
{
    internal enum PointerStatus
    {
        PointerStatusDown = 1,
        PointerStatusMove,
        PointerStatusUp
    }
}
