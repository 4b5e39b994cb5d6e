/*
 * Multi-binding converter that joins the first two bound values as "index / total", so 3 and 12
 * give "3 / 12". A null or missing value is logged and yields null, and converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Sytazo.Office.OfficeShow.Views
{
    public class PageIndexMultiBindingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string index = values[0].ToString();
                string total = values[1].ToString();
                return index + " / " + total;
            }
            catch (Exception e)
            {
                IO.Log.Error(e);
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
