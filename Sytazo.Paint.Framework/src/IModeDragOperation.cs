/*
 * Mode operation told when a drag starts, moves, completes or is canceled, each time with drag
 * arguments.
 */
namespace Sytazo.Paint.Framework
{
    public interface IModeDragOperation : IModeOperation
    {
        void OnDragStarted(ModeInputDragEventArgs e);

        void OnDragDelta(ModeInputDragEventArgs e);

        void OnDragCompleted(ModeInputDragEventArgs e);

        void OnDragCanceled(ModeInputDragEventArgs e);
    }
}
