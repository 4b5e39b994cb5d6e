/*
 * Tells MonitorFromWindow what to return when the window touches no monitor.
 */
namespace Sytazo.Windows.Win32
{
    internal enum MonitorDefaultTo
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2
    }
}
