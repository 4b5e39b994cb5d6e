/*
 * Mode operation that receives hover input as ModeInputEventArgs.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeHoverOperation : IModeOperation
    {
        void OnHover(ModeInputEventArgs e);
    }
}
