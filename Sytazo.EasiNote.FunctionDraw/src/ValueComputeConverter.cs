/*
 * Applies simple arithmetic from the binding parameter to a numeric value, e.g. value 10 with
 * parameter "*2" gives 20. A null value returns null. A parameter without + - * / returns the
 * parsed value unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Sytazo.EasiNote.FunctionDraw
{
    internal class ValueComputeConverter : IValueConverter
    {
        private static readonly char[] OperatorChars = {'+', '-', '*', '/'};
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            var parameterText = string.Format(CultureInfo.InvariantCulture, "{0}", parameter);
            // The value goes through its invariant string form before parsing, so numbers, numeric
            // strings and boxed ints are all accepted.
            var number = double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}", value), CultureInfo.InvariantCulture);
            var operatorChar = parameterText.FirstOrDefault(t => OperatorChars.Contains(t));
            if (operatorChar == default(char))
            {
                return number;
            }
            // The operand is read from the second character on, so the operator is expected first.
            // Example: "-5" with value 3 gives -2.
            var operand = double.Parse(parameterText.Substring(1), CultureInfo.InvariantCulture);
            switch (operatorChar)
            {
                case '+':
                    return number + operand;
                case '-':
                    return number - operand;
                case '*':
                    return number*operand;
                case '/':
                    return number/operand;
                default:
                    return number;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
