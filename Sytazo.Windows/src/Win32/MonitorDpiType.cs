/*
 * Chooses which DPI GetDpiForMonitor reports. Default stands for the effective DPI.
 */
namespace Sytazo.Windows.Win32
{
    internal enum MonitorDpiType
    {
        EffectiveDpi  = 0,
        AngularDpi    = 1,
        RawDpi        = 2,
        Default       = EffectiveDpi
    }
}
