/*
 * Holds a horizontal and vertical DPI pair plus their scale factors relative to the 96 DPI
 * baseline. The static factory reads WPF's current render DPI through reflection on non-public
 * SystemParameters properties.
 */
using System.Windows;
using System.Reflection;

namespace Sytazo.Windows
{
    public class ScreenDpiInfo
    {
        public const int StandardDpi = 96;
        /// <summary>
        /// Reports only the vertical DPI.
        /// </summary>
        public int Value
        {
            get
            {
                return Y;
            }
        }
        public int X
        {
            get;
            private set;
        }
        public int Y
        {
            get;
            private set;
        }
        public double FactorX
        {
            get;
            private set;
        }
        public double FactorY
        {
            get;
            private set;
        }
        public ScreenDpiInfo( int dpiX, int dpiY )
        {
            this.X = dpiX;
            this.Y = dpiY;
            // For example, 144 DPI gives a factor of 1.5 and 96 gives 1.0.
            this.FactorX = dpiX / 96d;
            this.FactorY = dpiY / 96d;
        }

        internal static ScreenDpiInfo GetCurrentWpfRenderDpi()
        {
            PropertyInfo dpiXProperty = typeof( SystemParameters ).GetProperty( "DpiX", BindingFlags.NonPublic | BindingFlags.Static );
            PropertyInfo dpiProperty = typeof( SystemParameters ).GetProperty( "Dpi", BindingFlags.NonPublic | BindingFlags.Static );

            // If the property is not found, the value falls back to 96 DPI. Otherwise its value is
            // cast to int.
            int dpiX = dpiXProperty != null ? (int)dpiXProperty.GetValue( null, null ) : StandardDpi;
            int dpiY = dpiProperty != null ? (int)dpiProperty.GetValue( null, null ) : StandardDpi;
            return new ScreenDpiInfo( dpiX, dpiY );
        }
    }
}
