/*
 * Mode operation that receives tap input as ModeInputEventArgs.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeTapOperation : IModeOperation
    {
        void OnTap(ModeInputEventArgs e);
    }
}
