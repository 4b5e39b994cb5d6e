/*
 * Divides a length, given as the converter parameter, by the bound value, which is the board's
 * content scale, so the result scaled back by that factor gives the parameter again. The target
 * type decides whether a GridLength, Thickness, CornerRadius or plain double is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.Paint.Markups
{
    public class BoardContentScaleConverter : IValueConverter
    {
        public static readonly BoardContentScaleConverter Instance = new BoardContentScaleConverter();

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scale = (double)value;
            var values = parameter;

            // Example: a parameter of 4.0 with a scale of 2 gives GridLength 2. Here the parameter
            // must be a double, because it is unboxed with (double).
            if (targetType == typeof(GridLength))
            {
                return new GridLength((double)values / scale);
            }
            if (targetType == typeof(Thickness))
            {
                if (values is double dValue)
                {
                    return new Thickness(dValue / scale);
                }
                else
                {
                    var tValue = (Thickness)values;
                    return new Thickness(tValue.Left / scale, tValue.Top / scale, tValue.Right / scale, tValue.Bottom / scale);
                }
            }
            if (targetType == typeof(CornerRadius))
            {
                if (values is double cValue)
                {
                    return new CornerRadius(cValue / scale);
                }
                else
                {
                    var tValue = (CornerRadius)values;
                    return new CornerRadius(tValue.TopLeft / scale, tValue.TopRight / scale, tValue.BottomRight / scale, tValue.BottomLeft / scale);
                }
            }
            // For any other target type, a double parameter is divided and anything else gives
            // 0.0. A scale of 0 gives infinity rather than an exception, because this is
            // floating-point division.
            return values is double v ? v / (double)value : 0.0;
        }
        /// <summary>
        /// The conversion is one-way only, which matches the OneWay binding that BoardUnitExtension
        /// builds.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
