/*
 * Caches the WPF render DPI in a static property, filled on first use of the class and refreshed
 * whenever display settings change.
 */
using Microsoft.Win32;

namespace Sytazo.Windows
{
    public static class ScreenInfo
    {
        static ScreenInfo()
        {
            SystemEvents.DisplaySettingsChanged += ( sender, args ) =>
             {
                 UpdateInfo();
             };
            UpdateInfo();
        }
        private static void UpdateInfo()
        {
            ScreenInfo.Dpi = ScreenDpiInfo.GetCurrentWpfRenderDpi();
        }
        public static ScreenDpiInfo Dpi { get; private set; }
    }
}
