/*
 * Accepts an interval only when the text parses as a number under the invariant culture and is
 * greater than 0 and at most 200; otherwise it returns the localized input error message. The
 * culture passed in by the binding is not used for parsing.
 */
using System.Globalization;
using System.Windows.Controls;
using Sytazo.Windows;

namespace Sytazo.EasiNote.FunctionDraw
{
    public class IntervalValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double realValue = 0d;
            // Example: "0.5" and "200" pass, while "0", "-1", "200.1" and null fail.
            if (value != null &&
                double.TryParse(value.ToString(), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out realValue) &&
                realValue > 0 && realValue <= 200)
            {
                return new ValidationResult(true, null);
            }
            return new ValidationResult(false, Lang.Get("Lang.IntervalValueValidationRule.InputError"));
        }
    }
}
