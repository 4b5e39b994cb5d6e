using System.Windows;

namespace Sytazo.DordaVan.Helper;

/// <summary>
/// Settings that a dialog leaves to the window or host that shows it.
/// </summary>
public static class WindowHelper
{
    /// <summary>
    /// Whether the host shows a close button for the dialog (true unless set).
    /// </summary>
    public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.RegisterAttached(
        "ShowCloseButton", typeof(bool), typeof(WindowHelper), new PropertyMetadata(true));

    public static bool GetShowCloseButton(DependencyObject element) => (bool)element.GetValue(ShowCloseButtonProperty);

    public static void SetShowCloseButton(DependencyObject element, bool value) => element.SetValue(ShowCloseButtonProperty, value);
}
