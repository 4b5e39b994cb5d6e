using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.GurnetUI.Utility;

/// <summary>
/// Converters from a bool to a <see cref="Visibility"/>.
/// </summary>
public static class BooleanToVisibility
{
    /// <summary>
    /// True gives Collapsed, anything else Visible.
    /// </summary>
    public static IValueConverter CollapsedWhenTrue { get; } = new CollapsedWhenTrueConverter();

    private sealed class CollapsedWhenTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Visibility.Collapsed;
    }
}
