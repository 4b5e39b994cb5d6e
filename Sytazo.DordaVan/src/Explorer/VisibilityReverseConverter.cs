/*
 * Inverts Visibility in both directions: Visible becomes Collapsed, while Collapsed and Hidden
 * become Visible. A null or non-Visibility value throws on the cast.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Explorer
{
    public class VisibilityReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility) value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility) value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
