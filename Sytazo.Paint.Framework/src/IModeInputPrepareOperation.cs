/*
 * Mode operation notified when input starts and when it completes.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeInputPrepareOperation : IModeOperation
    {
        void OnInputStarting(ModeInputEventArgs e);

        void OnInputCompleted(ModeInputEventArgs e);
    }
}
