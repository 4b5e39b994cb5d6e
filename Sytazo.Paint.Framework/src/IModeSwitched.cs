/*
 * Notified with switched arguments about the mode that was left and the mode that was entered.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeSwitched
    {
        void OnSwitchedFrom(ModeSwitchedArgs args);

        void OnSwitchedTo(ModeSwitchedArgs args);
    }
}
