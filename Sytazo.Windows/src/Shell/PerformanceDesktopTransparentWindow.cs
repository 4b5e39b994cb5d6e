/*
 * Borderless, per-pixel-transparent window whose hit testing is toggled by two methods. Each
 * method changes both the background brush and the `WS_EX_TRANSPARENT` extended style.
 */
using System.Windows.Interop;

namespace Sytazo.Windows.Shell;

using Win32 = Sytazo.Windows.Native.Win32;

/// <summary>
/// 覆盖在桌面上的透明无边框窗口，可在“鼠标穿透到下层窗口”与“接收输入”之间切换。
/// </summary>
public class PerformanceDesktopTransparentWindow : Window
{
    /// <summary>
    /// 接收输入时的背景：几乎但不完全透明。Windows 把完全透明像素上的输入交给下层窗口。
    /// </summary>
    private static readonly Brush NotHitThroughBackground = (Brush)new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)).GetAsFrozen();

    /// <summary>
    /// `AllowsTransparency` is set here because WPF accepts it only before the window's handle
    /// exists.
    /// </summary>
    public PerformanceDesktopTransparentWindow()
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        AllowsTransparency = true;
        Background = NotHitThroughBackground;
    }

    /// <summary>
    /// 让鼠标和触摸穿透窗口，到达下层窗口。
    /// </summary>
    public void SetTransparentHitThrough()
    {
        Background = Brushes.Transparent;
        SetExStyle(Win32.WS_EX_TRANSPARENT, true);
    }

    /// <summary>
    /// 让窗口重新接收输入。
    /// </summary>
    public void SetTransparentNotHitThrough()
    {
        Background = NotHitThroughBackground;
        SetExStyle(Win32.WS_EX_TRANSPARENT, false);
    }

    private void SetExStyle(int flag, bool on)
    {
        var handle = new WindowInteropHelper(this).EnsureHandle();
        // `EnsureHandle` creates the native window if needed, so this works before `Show`.
        // `WS_EX_LAYERED` is forced on every time; then only `flag` is added or removed, for
        // example `style | 0x20` to enable click-through.
        var style = Win32.GetWindowLong(handle, Win32.GWL_EXSTYLE) | Win32.WS_EX_LAYERED;
        Win32.SetWindowLong(handle, Win32.GWL_EXSTYLE, on ? style | flag : style & ~flag);
    }
}
