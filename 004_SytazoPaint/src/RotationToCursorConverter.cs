/*
 * Maps an angle plus an offset to one of four resize cursors, one per 45° step, so a handle's
 * cursor follows the rotation.
 */
using System; 
using System.Globalization; 
using System.Windows; 
using System.Windows.Data; 
using System.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary> 
    ///     旋转的角度转换成旋转光标。 
    /// </summary> 
    public class RotationToCursorConverter : IValueConverter
    {
        private static readonly Cursor[] RotationCursors =
            {
                Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE,
                Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE
            };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter must be boxed doubles. For example, -50 + 0 gives -1.11,
            // which rounds to -1; the next line turns -1 into 7, which selects SizeNWSE.
            int index = (int)Math.Round(((double)value + (double)parameter) / 45);

            index = (index % 8 + 8) % 8;

            return RotationCursors[index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
