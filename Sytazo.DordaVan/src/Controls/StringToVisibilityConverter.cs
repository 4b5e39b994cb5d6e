/*
 * Binding converter that returns Visible only when the bound string has non-whitespace text; null,
 * empty or blank values give Collapsed, and ConvertBack is unsupported.
 */
namespace Sytazo.DordaVan.Controls;

using System.Windows;
using System.Windows.Data;

public class StringToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The cast throws if the bound value is a non-null object that is not a string.
        if (!string.IsNullOrWhiteSpace((string)value))
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
