using System.Windows.Media;

namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// The fonts the library's windows and dialogs use.
/// </summary>
public static class EnFontFamily
{
    /// <summary>
    /// Microsoft YaHei UI, falling back to the system's UI font where it is not installed.
    /// </summary>
    public static FontFamily YaHeiUi { get; } = new("Microsoft YaHei UI, Segoe UI");
}
