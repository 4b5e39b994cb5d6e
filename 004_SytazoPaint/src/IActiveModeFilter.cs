/*
 * Internal link from a filter to its current mode and its controller.
 */
namespace Sytazo.Paint
{
    internal interface IActiveModeFilter
    {
        Mode CurrentMode { get; set; }
        IActiveModeController ActiveModeController { get; set; }
    }
}
