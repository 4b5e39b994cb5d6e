/*
 * Exposes a settable WPF background Color on implementing types.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public interface IBackgroundColor
    {
        Color BackgroundColor { get; set; }
    }
}
