/*
 * Drag callbacks for a mode, called when a drag starts and on each delta, and a drag ends with
 * either the completed callback or the canceled callback.
 */
namespace Sytazo.Paint
{
    /// <summary>
    /// 模式的拖拽事件操作
    /// </summary>
    public interface IModeDragOperation:IModeOperation
    {
        void OnDragStarted(ModeInputDragEventArgs e);
        void OnDragDelta(ModeInputDragEventArgs e);
        void OnDragCompleted(ModeInputDragEventArgs e);
        void OnDragCanceled(ModeInputDragEventArgs e);
    }
}
