/*
 * Inverts a Visibility in both directions: Visible becomes Collapsed, and Hidden or Collapsed
 * becomes Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Converters
{
    public class VisibilityReverseConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The cast throws if the value is null or is not a Visibility.
            return ((Visibility)value == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return ((Visibility)value == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
