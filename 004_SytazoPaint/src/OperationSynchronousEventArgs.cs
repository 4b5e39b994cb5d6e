/*
 * Event data naming an operation's slide and an action for that operation, plus deleted ink IDs
 * for selection erase.
 */
using System;

namespace Sytazo.Paint
{
    public class OperationSynchronousEventArgs : EventArgs
    {
        public Slide AttachedSlide { get; set; }

        public Action<object> LocalOperation { get; set; }
    }

    public class SelectEraseOperationSynchronousEventArgs : OperationSynchronousEventArgs
    {
        public System.Collections.Generic.List<string> DeleteInkIDList { get; set; }
    }
}
