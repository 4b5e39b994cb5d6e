/*
 * Internal hook that lets a type hold a settable mode controller.
 */
namespace Sytazo.Paint
{
    internal interface ICanControlModes
    {
        IModeController ModeController { get; set; }
    }
}
