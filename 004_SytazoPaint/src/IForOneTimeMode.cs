/*
 * Holds a settable reference to a one-time mode for its owner.
 */
namespace Sytazo.Paint
{
    public interface IForOneTimeMode
    {
        IOneTimeMode OneTimeMode { get; set; }
    }
}
