/*
 * Exposes a settable WPF foreground Color on implementing types.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public interface IForegroundColor
    {
        Color ForegroundColor { get; set; }
    }
}
