/*
 * Notified with switching arguments about the mode being left and the mode being entered.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeSwitching
    {
        void OnSwitchingFrom(ModeSwitchingArgs args);

        void OnSwitchingTo(ModeSwitchingArgs args);
    }
}
