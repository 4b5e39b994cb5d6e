/*
 * Reports through a read-only flag whether the foreground color may change.
 */
namespace Sytazo.Paint
{
    public interface IForegroundColorChangable
    {
        bool CanChangeForegroundColor { get; }
    }
}
