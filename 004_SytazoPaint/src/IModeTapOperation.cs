/*
 * Mode operation called with the input arguments of each tap.
 */
namespace Sytazo.Paint
{
    public interface IModeTapOperation : IModeOperation
    {
        void OnTap(ModeInputEventArgs e);
    }
}
