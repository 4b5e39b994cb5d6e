/*
 * Turns mode hit testing off with Disable and back on with Restore.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeHitTestController
    {
        void Restore();

        void Disable();
    }
}
