/*
 * Pairs a Windows Forms screen with its effective DPI, so callers can turn pixel rectangles into
 * WPF units. `FromWindow` and `Primary` choose the screen. `FromScreen` then asks Win32 for the
 * per-monitor DPI of the monitor that holds the window, or of the primary monitor when the handle
 * is zero. If that call is unavailable, it keeps `ScreenInfo.Dpi`. Every call or property read
 * builds a new `MonitorDevice`, so nothing is cached. The `Monitor` and `Dpi` namespaces add
 * shortcut properties over the primary monitor and `ScreenInfo.Dpi`.
 */
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Sytazo.Windows.Win32;
using Screen = System.Windows.Forms.Screen;

namespace Sytazo.Windows
{
    /// <summary>
    ///     表示一台显示器：像素边界与其 DPI。
    /// </summary>
    public class MonitorDevice
    {
        /// <summary>
        /// Bounds and working area are copied as device pixels; no DPI scaling is applied here, so
        /// callers divide by `Dpi` factors themselves.
        /// </summary>
        private MonitorDevice(Screen screen, ScreenDpiInfo dpi)
        {
            var b = screen.Bounds;
            PixelBounds = new Rect(b.X, b.Y, b.Width, b.Height);
            var w = screen.WorkingArea;
            PixelWorkingArea = new Rect(w.X, w.Y, w.Width, w.Height);
            IsPrimary = screen.Primary;
            Dpi = dpi;
        }

        /// <summary>
        ///     获取显示器在虚拟屏幕上的像素边界。
        /// </summary>
        public Rect PixelBounds { get; }

        /// <summary>
        ///     获取显示器除任务栏等之外的工作区（像素）。
        /// </summary>
        public Rect PixelWorkingArea { get; }

        /// <summary>
        ///     获取是否为主显示器。
        /// </summary>
        public bool IsPrimary { get; }

        /// <summary>
        ///     获取显示器的 DPI。
        /// </summary>
        public ScreenDpiInfo Dpi { get; }

        /// <summary>
        ///     获取主显示器。
        /// </summary>
        public static MonitorDevice Primary => FromScreen(Screen.PrimaryScreen, IntPtr.Zero);

        /// <summary>
        ///     获取窗口所在（或最接近）的显示器。
        /// </summary>
        public static MonitorDevice FromWindow(IntPtr hwnd) => FromScreen(Screen.FromHandle(hwnd), hwnd);

        private static MonitorDevice FromScreen(Screen screen, IntPtr hwnd)
        {
            // Starting from `ScreenInfo.Dpi` keeps a usable value when the per-monitor query
            // throws one of the caught exceptions.
            var dpi = ScreenInfo.Dpi;
            try
            {
                uint x = 0, y = 0;
                // A zero handle (as `Primary` passes) selects the primary monitor; a real handle
                // selects the monitor nearest the window, like `Screen.FromHandle`.
                var monitor = NativeMethods.MonitorFromWindow(hwnd,
                    hwnd == IntPtr.Zero ? MonitorDefaultTo.MONITOR_DEFAULTTOPRIMARY : MonitorDefaultTo.MONITOR_DEFAULTTONEAREST);
                // `EffectiveDpi` asks for the DPI the monitor is scaled to, for example 144 at 150
                // % scaling; the call writes both axes into `x` and `y`.
                NativeMethods.GetDpiForMonitor(monitor, MonitorDpiType.EffectiveDpi, ref x, ref y);
                dpi = new ScreenDpiInfo((int)x, (int)y);
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or COMException)
            {
                // 早于 Windows 8.1 的系统没有逐显示器 DPI，使用系统 DPI。
            }

            return new MonitorDevice(screen, dpi);
        }
    }

    /// <summary>
    ///     显示器相关的窗口扩展。
    /// </summary>
    public static class MonitorExtensions
    {
        /// <summary>
        ///     获取窗口所在的显示器。
        /// </summary>
        public static MonitorDevice GetMonitor(this Window window)
            => MonitorDevice.FromWindow(new WindowInteropHelper(window).Handle);
    }
}

namespace Sytazo.Windows.Monitor
{
    /// <summary>
    ///     主显示器。
    /// </summary>
    public static class PrimaryDevice
    {
        /// <summary>
        ///     获取主显示器的像素边界。
        /// </summary>
        public static Rect PixelBounds => MonitorDevice.Primary.PixelBounds;

        /// <summary>
        ///     获取主显示器的 DPI。
        /// </summary>
        public static ScreenDpiInfo Dpi => MonitorDevice.Primary.Dpi;
    }
}

namespace Sytazo.Windows.Dpi
{
    /// <summary>
    ///     系统（WPF 渲染使用的）DPI。
    /// </summary>
    public static class System
    {
        /// <summary>
        ///     获取水平方向相对 96 DPI 的缩放因子。
        /// </summary>
        public static double FactorX => ScreenInfo.Dpi.FactorX;

        /// <summary>
        ///     获取垂直方向相对 96 DPI 的缩放因子。
        /// </summary>
        public static double FactorY => ScreenInfo.Dpi.FactorY;
    }
}
