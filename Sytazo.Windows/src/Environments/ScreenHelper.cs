/*
 * Turns monitor pixel geometry into WPF device-independent units by dividing by the monitor's DPI
 * factors. It also rescales sizes that were designed for a 1920-pixel-wide screen to the primary
 * monitor.
 */
using System.Windows.Interop;

namespace Sytazo.Windows.Environments;

/// <summary>
/// 屏幕尺寸与 DPI 的帮助方法。
/// </summary>
public static class ScreenHelper
{
    /// <summary>设计稿所用的屏幕宽度（像素）。</summary>
    private const double ReferenceWidth = 1920;

    /// <summary>获取系统水平 DPI。</summary>
    public static int DpiX => ScreenInfo.Dpi.X;

    /// <summary>获取系统垂直 DPI。</summary>
    public static int DpiY => ScreenInfo.Dpi.Y;

    /// <summary>
    /// 获取窗口所在显示器的边界（WPF 单位）。
    /// </summary>
    public static Rect GetScreenBoundsByWindow(Window window)
    {
        // WindowInteropHelper.Handle is zero until the window's native source exists, so call this
        // after the window has been shown or its handle created.
        var monitor = MonitorDevice.FromWindow(new WindowInteropHelper(window).Handle);
        var b = monitor.PixelBounds;
        return new Rect(b.X / monitor.Dpi.FactorX, b.Y / monitor.Dpi.FactorY, b.Width / monitor.Dpi.FactorX, b.Height / monitor.Dpi.FactorY);
    }

    /// <summary>
    /// 获取主窗口的边界（WPF 单位）；没有主窗口时为 <see cref="Rect.Empty" />。
    /// </summary>
    public static Rect MainWindowBounds => Application.Current?.MainWindow is { } window
        ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
        : Rect.Empty;

    /// <summary>
    /// 把按 1920 像素宽的屏幕设计的尺寸换算到主显示器上（WPF 单位）。
    /// </summary>
    public static double GetRelativePixel(double designPixel)
    {
        var primary = MonitorDevice.Primary;
        // For example, 100 design pixels on a 3840-pixel-wide primary monitor at DPI factor 2 give
        // 100 * 3840 / 1920 / 2 = 100 WPF units.
        return designPixel * primary.PixelBounds.Width / ReferenceWidth / primary.Dpi.FactorX;
    }
}
