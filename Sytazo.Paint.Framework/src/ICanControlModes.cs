/*
 * Exposes a settable mode controller reference for types that control modes.
 */
namespace Sytazo.Paint.Framework
{
    public interface ICanControlModes
    {
        IModeController ModeController { get; set; }
    }
}
