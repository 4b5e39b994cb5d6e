// Stand-in for SharpVectors' WPF drawing settings (SharpVectors is not served): only the culture that
// Sytazo.Paint's VectogramAdapter sets.
using System.Globalization;

namespace SharpVectors.Renderers.Wpf
{
    public sealed class WpfDrawingSettings
    {
        /// <summary>
        /// The culture numbers in the SVG are read with.
        /// </summary>
        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

        public CultureInfo NeutralCultureInfo => CultureInfo.InvariantCulture;
    }
}
