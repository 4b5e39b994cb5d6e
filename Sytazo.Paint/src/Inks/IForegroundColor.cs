/*
 * Lets an implementer expose a readable and writable WPF foreground Color.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public interface IForegroundColor
    {
        Color ForegroundColor { get; set; }
    }
}
