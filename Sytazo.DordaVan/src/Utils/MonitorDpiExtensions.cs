using System.Windows;
using Sytazo.Windows;

namespace Sytazo.DordaVan.Utils;

public static class MonitorDpiExtensions
{
    /// <summary>
    /// The DPI of the monitor the window is on.
    /// </summary>
    public static ScreenDpiInfo GetMonitorDpi(this Window window) => window.GetMonitor().Dpi;
}
