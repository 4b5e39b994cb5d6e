/*
 * Converts a font family name to Visible when it appears in GlyphFonts.GlyphFontNames and to
 * Collapsed otherwise, using an exact, case-sensitive List.Contains match; converting back throws
 * NotSupportedException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Sytazo.DordaVan.Controls
{
    public class GlyphFontVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GlyphFonts.GlyphFontNames.Contains((string)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
