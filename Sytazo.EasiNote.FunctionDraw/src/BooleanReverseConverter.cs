/*
 * Flips a bound bool in both binding directions, so a two-way binding maps back to the same source
 * value. Null passes through unchanged both ways.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// Convert Boolean reverse to another Boolean value. 
    /// </summary>
    internal class BooleanReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value==null)
            {
                return null;
            }
            return !(bool)value;
        }
    }
}
