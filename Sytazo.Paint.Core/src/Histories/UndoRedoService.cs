/*
 * Keeps the undo and redo stacks and moves operations between them. Insert pushes a new operation
 * onto the undo stack and empties the redo stack; Undo and Redo pop from one stack, run the
 * operation between its Executing and Executed events, and push it onto the other. Each public
 * change snapshots CanUndo and CanRedo first and raises UndoRedoEnableChanged afterwards only if
 * either value differs. While an operation runs, Insert is ignored, so changes made by replaying
 * history are not recorded again.
 */
using System;
using System.Linq;
using Sytazo.Windows;

namespace Sytazo.Paint.Histories
{
    public class UndoRedoService : IUndoRedoService
    {
        #region Fields

        /// <summary>
        /// One stack pair for the service's whole life; ClearAll empties it rather than replacing
        /// it.
        /// </summary>
        private readonly UndoRedoStack _currentUndoRedoStack = new UndoRedoStack();

        /// <summary>
        /// True only around an operation's own Undo or Redo call and the events raised with it.
        /// </summary>
        private bool _isUndoRedoing;

        /// <summary>
        /// CanUndo and CanRedo as they were when the current change started, compared when it ends.
        /// </summary>
        private bool _canUndoSnapshot;
        private bool _canRedoSnapshot;

        #endregion

        #region 公共事件

        /// <summary>
        /// 获取当前由重做撤销操作栈组成的状态。
        /// </summary>
        /// <value>The state.</value>
        /// <remarks>
        /// 该属性记录了一个状态，每当撤销重做栈的状态改变时，将返回不同的哈希码，否则，状态
        /// 保持不变，可以通过逐帧监视判定操作栈是否被改变过、当前保存的操作栈是否是最新操作
        /// 栈、判定两个状态是否相等等。
        /// </remarks>
        public int CurrentState
        {
            get
            {
                // XOR of the hash codes of the operations on the undo stack, 0 when empty. Redo
                // contents do not count, and the same operations in another order give the same
                // value.
                return
                    _currentUndoRedoStack.UndoStack.ToList()
                        .Aggregate(0, (previousValue, e) => previousValue ^ e.GetHashCode());
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 可撤销
        /// </summary>
        public bool CanUndo
        {
            get { return _currentUndoRedoStack.UndoStack.Count != 0; }
        }

        /// <summary>
        /// 可重做
        /// </summary>
        public bool CanRedo
        {
            get { return _currentUndoRedoStack.RedoStack.Count != 0; }
        }

        /// <summary>
        /// Occurs when the user executing an undo operation.
        /// </summary>
        public event EventHandler<OperationEventArgs> UndoExecuting;

        /// <summary>
        /// Occurs when the user executing a redo operation.
        /// </summary>
        public event EventHandler<OperationEventArgs> RedoExecuting;

        /// <summary>
        /// Occurs when the user executed an undo operation.
        /// </summary>
        public event EventHandler<OperationEventArgs> UndoExecuted;

        /// <summary>
        /// Occurs when the user executed a redo operation.
        /// </summary>
        public event EventHandler<OperationEventArgs> RedoExcuted;

        /// <summary>
        /// Undos a specified number of items.
        /// </summary>
        /// <param name="levels">The number of levels to undo.</param>
        public void Undo(int levels = 1)
        {
            SnapshotForCanUndoAndCanRedo();
            // Asking for more levels than are stored stops popping once the stack is empty: levels
            // 3 with 2 entries undoes both. Levels 0 or less only snapshots.
            for (var i = 1; i <= levels; i++)
            {
                if (_currentUndoRedoStack.UndoStack.Count != 0)
                {
                    var operation = _currentUndoRedoStack.UndoStack.Pop();
                    // Set before the Executing event, so inserts made from event handlers as well
                    // as from the operation itself are dropped.
                    _isUndoRedoing = true;
                    RaiseUndoExecutingEvent(operation);

                    operation.Undo();


                    RaiseUndoExecutedEvent(operation);
                    _isUndoRedoing = false;

                    // Pushed onto redo only after Undo returns. If the operation's Undo throws, it
                    // is in neither stack and _isUndoRedoing stays true, so later inserts are
                    // ignored.
                    _currentUndoRedoStack.RedoStack.Push(operation);
                }
            }
            RaiseUndoRedoFeatureEnableChanged();
        }

        /// <summary>
        /// Redos a specified number of items.
        /// </summary>
        /// <param name="levels">The number of levels to redo.</param>
        public void Redo(int levels = 1)
        {
            SnapshotForCanUndoAndCanRedo();
            for (var i = 1; i <= levels; i++)
            {
                if (_currentUndoRedoStack.RedoStack.Count != 0)
                {
                    // Mirror of Undo: pop from redo, run, push onto undo.
                    var operation = _currentUndoRedoStack.RedoStack.Pop();
                    _isUndoRedoing = true;
                    RaiseRedoExecutingEvent(operation);

                    operation.Redo();


                    RaiseRedoExecutedEvent(operation);
                    _isUndoRedoing = false;

                    _currentUndoRedoStack.UndoStack.Push(operation);
                }
            }
            RaiseUndoRedoFeatureEnableChanged();
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        public void Insert(IOperation operation)
        {
            Ensure.ArgumentIsNotNull(() => operation);
            // Ignored during undo or redo, so replayed changes are not recorded a second time.
            if (_isUndoRedoing == true)
                return;
            SnapshotForCanUndoAndCanRedo();
            _currentUndoRedoStack.UndoStack.Push(operation);
            // A new action after undoing discards the undone operations; they can no longer be
            // redone.
            _currentUndoRedoStack.RedoStack.Clear();
            RaiseUndoRedoFeatureEnableChanged();
        }

        public void ClearAll()
        {
            SnapshotForCanUndoAndCanRedo();
            // Both stacks are emptied, so the event fires only if at least one of them held
            // something.
            _currentUndoRedoStack.RedoStack.Clear();
            _currentUndoRedoStack.UndoStack.Clear();
            RaiseUndoRedoFeatureEnableChanged();
        }


        #endregion

        #region Private Helpers

        public event EventHandler UndoRedoEnableChanged;

        private void RaiseUndoRedoFeatureEnableChanged()
        {
            // Example: undo goes from 2 entries to 1 with redo empty, so CanRedo turns true and
            // the event fires; undo from 3 to 2 with redo already non-empty leaves both flags
            // unchanged and fires nothing.
            if (_canRedoSnapshot == CanRedo && _canUndoSnapshot == CanUndo) return;
            if (UndoRedoEnableChanged != null)
                UndoRedoEnableChanged(this, null);
        }

        private void SnapshotForCanUndoAndCanRedo()
        {
            _canUndoSnapshot = CanUndo;
            _canRedoSnapshot = CanRedo;
        }

        private void RaiseUndoExecutingEvent(IOperation operatiom)
        {
            if (this.UndoExecuting != null)
            {
                this.UndoExecuting(this, new OperationEventArgs(operatiom));
            }
        }

        private void RaiseRedoExecutingEvent(IOperation operation)
        {
            if (this.RedoExecuting != null)
            {
                this.RedoExecuting(this, new OperationEventArgs(operation));
            }
        }

        private void RaiseUndoExecutedEvent(IOperation operation)
        {
            if (this.UndoExecuted != null)
            {
                this.UndoExecuted(this, new OperationEventArgs(operation));
            }
        }

        private void RaiseRedoExecutedEvent(IOperation operation)
        {
            if (this.RedoExcuted != null)
            {
                this.RedoExcuted(this, new OperationEventArgs(operation));
            }
        }

        #endregion
    }
}
