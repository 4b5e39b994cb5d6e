/*
 * Exposes a settable one-time mode for types that work with such modes.
 */
namespace Sytazo.Paint.Framework
{
    public interface IForOneTimeMode
    {
        IOneTimeMode OneTimeMode { get; set; }
    }
}
