/*
 * Holds one settable static flag shared by the whole process; nothing here reads it.
 */
namespace Sytazo.Paint.Features
{
    public static class PaintInputManager
    {
        public static bool SuspendMousePromotion { get; set; }
    }
}
