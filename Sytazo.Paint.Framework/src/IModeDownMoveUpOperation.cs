/*
 * Mode operation that handles device down, move and up input events.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeDownMoveUpOperation : IModeOperation
    {
        void OnDeviceDown(ModeInputEventArgs e);

        void OnDeviceMove(ModeInputEventArgs e);

        void OnDeviceUp(ModeInputEventArgs e);
    }
}
