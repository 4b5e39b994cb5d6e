/*
 * Brings the owner window to the front whenever a close goes ahead, and does nothing when a
 * handler cancels it.
 */
namespace Sytazo.Windows.Controls;

/// <summary>
/// 修复了常见问题的窗口：关闭时先激活所有者窗口，避免模态窗口关闭后焦点切到其它应用程序（见 <see cref="WindowBugExtensions" />）。
/// </summary>
public class SafeWindow : Window
{
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);
        if (!e.Cancel)
        {
            Owner?.Activate();
        }
    }
}
