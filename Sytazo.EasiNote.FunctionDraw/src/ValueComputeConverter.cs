using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// The parameter is an operator followed by a number, e.g. "/2" turns 50 into 25. The first
    /// character is always dropped before parsing. The operator applied is the first of + - * /
    /// found in the parameter; with none, the value comes back unchanged.
    /// </summary>
    internal class ValueComputeConverter : IValueConverter
    {
        private static readonly char[] OperatorChars = {'+', '-', '*', '/'};
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            var v2 = string.Format(CultureInfo.InvariantCulture, "{0}", parameter);
            var v1 = double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}", value), CultureInfo.InvariantCulture);
            var c = v2.FirstOrDefault(t => OperatorChars.Contains(t));
            if (c == default(char))
            {
                return v1;
            }
            var v3 = double.Parse(v2.Substring(1), CultureInfo.InvariantCulture);
            switch (c)
            {
                case '+':
                    return v1 + v3;
                case '-':
                    return v1 - v3;
                case '*':
                    return v1*v3;
                case '/':
                    return v1/v3;
                default:
                    return v1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
