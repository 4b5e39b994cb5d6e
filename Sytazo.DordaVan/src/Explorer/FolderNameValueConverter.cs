/*
 * Shortens a bound string for display by cutting it to a maximum length and adding an ellipsis. A
 * converter parameter that parses as an integer overrides the default of 32.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.DordaVan.Explorer
{
    public class FolderNameValueConverter : IValueConverter
    {
        private const int MaxNameLength = 32;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = (string) value;
            int length = MaxNameLength;
            int parsedLength;
            if (int.TryParse(parameter?.ToString(), out parsedLength))
                length = parsedLength;
            // Example: with parameter "5", "Documents" becomes "Docum…"; null or short strings
            // come back unchanged, and a non-string value throws on the cast above.
            if (str != null && str.Length > length)
                return str.Substring(0, length) + "…";
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
