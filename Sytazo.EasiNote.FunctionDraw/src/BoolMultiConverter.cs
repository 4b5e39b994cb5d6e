/*
 * Combines two bindings into one visibility: Visible only when both are true. With fewer than two
 * values it stays Visible. Only the first two values are read.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// 双重过滤
    /// </summary>
    internal class BoolMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                return Visibility.Visible;
            }
            // Each value is cast to bool, so a value of any other type makes the cast throw.
            return (bool)values[0] && (bool)values[1] ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
