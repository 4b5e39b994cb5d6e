/*
 * Event handlers for a resource dictionary's window buttons. Each handler finds the hosting Window
 * from the clicked element and then minimizes it, toggles maximize, closes it, or opens its system
 * menu. The handlers keep no state, and the sender must be a DependencyObject or the cast throws.
 */
using System.Windows;
using System.Windows.Input;
// ReSharper disable InconsistentNaming

namespace Sytazo.DordaVan.Styles
{
    // 窗口的操作
    public partial class MainWindowStyle : ResourceDictionary
    {
        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A resource dictionary has no window of its own, so the window is looked up from the
            // sender; when that lookup gives null, the click does nothing.
            var el = (DependencyObject)sender;
            var win = Window.GetWindow(el);
            if (win != null)
                win.WindowState = WindowState.Minimized;
        }

        private void MaximizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            var el = (DependencyObject)sender;
            var win = Window.GetWindow(el);
            if (win != null)
            {
                // A minimized window matches neither case, so this click leaves it unchanged.
                switch (win.WindowState)
                {
                    case WindowState.Maximized:
                        win.WindowState = WindowState.Normal;
                        break;
                    case WindowState.Normal:
                        win.WindowState = WindowState.Maximized;
                        break;
                }
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            var el = (DependencyObject)sender;
            var win = Window.GetWindow(el);
            if (win != null)
                win.Close();
        }

        private void IconButton_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = (DependencyObject) sender;
            var win = Window.GetWindow(btn);
            // ShowSystemMenu takes a screen point, so the mouse position relative to the window is
            // converted to screen coordinates.
            if(win != null)
                SystemCommands.ShowSystemMenu(win, win.PointToScreen(Mouse.GetPosition(win)));
        }
    }
}
