/*
 * Internal contract that holds a current mode next to an active-mode controller reference.
 */
namespace Sytazo.Paint.Framework
{
    internal interface IActiveModeFilter
    {
        Mode CurrentMode { get; set; }

        IActiveModeController ActiveModeController { get; set; }
    }
}
