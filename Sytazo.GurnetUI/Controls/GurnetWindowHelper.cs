using System.Windows;

namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// Marks the windows that are shown modally, so that a new dialog can be owned by the one on top.
/// </summary>
public static class GurnetWindowHelper
{
    public static readonly DependencyProperty IsModalWindowProperty = DependencyProperty.RegisterAttached(
        "IsModalWindow", typeof(bool), typeof(GurnetWindowHelper), new PropertyMetadata(false));

    public static void SetIsModalWindow(Window window, bool value) => window.SetValue(IsModalWindowProperty, value);

    public static bool GetIsModalWindow(Window window) => (bool)window.GetValue(IsModalWindowProperty);

    /// <summary>
    /// The window a new dialog should belong to: the last opened modal window that is still shown, else the
    /// active window, else the main window. Null off the application's thread or without an application.
    /// </summary>
    public static Window? GetOwnerWindow()
    {
        var application = Application.Current;
        if (application is null || !application.Dispatcher.CheckAccess())
        {
            return null;
        }

        var windows = application.Windows.OfType<Window>().ToList();
        return windows.LastOrDefault(x => x.IsVisible && GetIsModalWindow(x))
               ?? windows.FirstOrDefault(x => x.IsActive)
               ?? application.MainWindow;
    }
}
