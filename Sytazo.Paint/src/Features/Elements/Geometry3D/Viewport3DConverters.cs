/*
 * Two binding converters: one builds a Size3D from two doubles, the other adds a fixed double to a
 * number.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

internal class RadiusHeightToSizeConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var width  = (double)values[0];
        var height = (double)values[1];
        // The first value sets both X and Z, so the footprint is square; ConvertBack returns X and
        // Y and drops Z.
        return new Size3D(width, height, width);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        var size = (Size3D)value;
        return new object[]
        {
            size.X, size.Y
        };
    }
}

internal class DifferenceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var number = (double)value;
        // Both value and parameter must be boxed doubles; a string parameter from XAML throws
        // InvalidCastException, and ConvertBack is unsupported, so the binding must be one-way.
        var addend = (double)parameter;
        return number + addend;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
