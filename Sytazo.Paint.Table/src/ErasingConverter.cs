/*
 * Maps two booleans, the bound value and the converter parameter, to Visible when either is true
 * and Hidden otherwise, including when either is null; a non-bool throws on the cast, and
 * ConvertBack is not supported.
 */
using System;

namespace Sytazo.Paint.Table
{
    internal class ErasingConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return System.Windows.Visibility.Hidden;

            return ((bool)value || (bool)parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
