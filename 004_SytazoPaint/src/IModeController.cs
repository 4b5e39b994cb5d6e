/*
 * Internal holder of a mode that can switch that mode on and off.
 */
namespace Sytazo.Paint
{
    internal interface IModeController
    {
        Mode CurrentMode { get; set; }
        void SwitchOn();
        void SwitchOff();
    }
}
