/*
 * Inverts Visibility in both directions of a WPF binding: Visible becomes Collapsed, and both
 * Collapsed and Hidden become Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.Paint.Features.Elements
{
    public class VisibilityReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a Visibility, for example when it is null.
            return (Visibility) value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility) value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
