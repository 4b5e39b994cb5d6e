/*
 * Switches a window between its normal chrome and a borderless window covering its monitor.
 * `StartFullScreen` stores style, resize mode, state and bounds in a private attached property,
 * then sizes the window to the monitor's pixel bounds divided by that monitor's DPI factors.
 * `EndFullScreen` restores from that value and clears it. Whether the attached value is present is
 * what marks a window as full screen.
 */
namespace Sytazo.Windows.Shell;

/// <summary>
/// 让窗口铺满其所在的显示器，并能恢复到之前的样式和位置。
/// </summary>
public static class FullScreenHelper
{
    private static readonly DependencyProperty SavedStateProperty = DependencyProperty.RegisterAttached(
        "SavedState", typeof(SavedState), typeof(FullScreenHelper), new PropertyMetadata(null));

    /// <summary>
    /// 使窗口全屏；已全屏时什么也不做。
    /// </summary>
    public static void StartFullScreen(Window window)
    {
        if (window.GetValue(SavedStateProperty) is not null)
        {
            return;
        }

        window.SetValue(SavedStateProperty, new SavedState(window.WindowStyle, window.ResizeMode, window.WindowState,
            new Rect(window.Left, window.Top, window.Width, window.Height)));
        var monitor = window.GetMonitor();
        var bounds = monitor.PixelBounds;
        // The state is set to `Normal` before the explicit position and size are applied. Example:
        // 2560 pixels at factor 1.5 become a width of about 1706.67 units.
        window.WindowState = WindowState.Normal;
        window.WindowStyle = WindowStyle.None;
        window.ResizeMode = ResizeMode.NoResize;
        window.Left = bounds.Left / monitor.Dpi.FactorX;
        window.Top = bounds.Top / monitor.Dpi.FactorY;
        window.Width = bounds.Width / monitor.Dpi.FactorX;
        window.Height = bounds.Height / monitor.Dpi.FactorY;
    }

    /// <summary>
    /// 结束全屏，恢复全屏前的样式和位置；未全屏时什么也不做。
    /// </summary>
    public static void EndFullScreen(Window window)
    {
        if (window.GetValue(SavedStateProperty) is not SavedState saved)
        {
            return;
        }

        window.ClearValue(SavedStateProperty);
        window.WindowStyle = saved.Style;
        window.ResizeMode = saved.ResizeMode;
        window.Left = saved.Bounds.Left;
        window.Top = saved.Bounds.Top;
        window.Width = saved.Bounds.Width;
        window.Height = saved.Bounds.Height;
        // The saved state is applied last, so a window that was maximized maximizes again after
        // its normal bounds are back.
        window.WindowState = saved.State;
    }

    private sealed record SavedState(WindowStyle Style, ResizeMode ResizeMode, WindowState State, Rect Bounds);
}
