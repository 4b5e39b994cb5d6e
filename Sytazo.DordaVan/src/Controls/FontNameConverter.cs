/*
 * Maps a font family name to the name used for display: any name in GlyphFonts.GlyphFontNames
 * becomes "Microsoft YaHei", and any other name passes through unchanged. Converting back throws
 * NotSupportedException.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace Sytazo.DordaVan.Controls
{
    public class FontNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is not in the list and comes back as null, while a non-string value
            // makes the cast throw.
            if (GlyphFonts.GlyphFontNames.Contains((string)value))
            {
                return "Microsoft YaHei";
            }
            return (string)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
