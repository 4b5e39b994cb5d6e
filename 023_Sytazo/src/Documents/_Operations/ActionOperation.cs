using System;

namespace Sytazo.Documents._Operations
{
    /// <summary>
    /// 由两个委托构成的操作。
    /// </summary>
    public class ActionOperation : IOperation
    {
        private readonly Action _undo;
        private readonly Action _redo;

        public ActionOperation(Action undo, Action redo)
        {
            _undo = undo ?? throw new ArgumentNullException(nameof(undo));
            _redo = redo ?? throw new ArgumentNullException(nameof(redo));
        }

        public void Undo() => _undo();

        public void Redo() => _redo();
    }
}
