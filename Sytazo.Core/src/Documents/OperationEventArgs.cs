using System;

namespace Sytazo.Documents
{
    /// <summary>
    /// The args that used for UndoRedoOperationEvent.
    /// </summary>
    public class OperationEventArgs : EventArgs
    {
        /// <inheritdoc />
        public OperationEventArgs(IOperation operation)
        {
            // A null operation is rejected at construction, so handlers can read Operation without
            // a null check.
            Operation = operation ?? throw new ArgumentNullException("operation");
        }

        /// <summary>
        /// 操作
        /// </summary>
        public IOperation Operation { get; }
    }
}
