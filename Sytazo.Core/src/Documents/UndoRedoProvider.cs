using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Documents
{
    /// <summary>
    /// 撤销/重做操作提供程序：撤销栈与重做栈都是 <see cref="LimitedStack{T}"/>。
    /// 事务开启期间插入的操作进入最近开启的事务，提交时作为一个 <see cref="TransactionOperation"/> 插入。
    /// </summary>
    public class UndoRedoProvider : IUndoRedoProvider
    {
        private readonly LimitedStack<IOperation> _undoStack = new LimitedStack<IOperation>();
        private readonly LimitedStack<IOperation> _redoStack = new LimitedStack<IOperation>();
        private readonly List<UndoRedoTransaction> _transactions = new List<UndoRedoTransaction>();

        /// <summary>
        /// Blocks Insert while an operation replays, so edits it makes are not recorded again.
        /// </summary>
        private bool _isUndoRedoing;

        private bool _canUndoSnapshot;
        private bool _canRedoSnapshot;

        public UndoRedoProvider() : this(uint.MaxValue)
        {
        }

        /// <param name="limitedOperationCount">撤销栈与重做栈保持的操作个数上界。</param>
        public UndoRedoProvider(uint limitedOperationCount)
        {
            _undoStack.LimitedCount = limitedOperationCount;
            _redoStack.LimitedCount = limitedOperationCount;
        }

        public event EventHandler<OperationEventArgs> UndoExecuting;
        public event EventHandler<OperationEventArgs> RedoExecuting;
        public event EventHandler<OperationEventArgs> UndoExecuted;
        public event EventHandler<OperationEventArgs> RedoExecuted;
        public event EventHandler UndoRedoEnableChanged;

        /// <summary>
        /// An XOR over the hash codes of the operations on the undo stack: it changes whenever an
        /// operation is inserted, undone or redone, and an empty stack gives 0.
        /// </summary>
        public int CurrentState => _undoStack.Aggregate(0, (state, operation) => state ^ operation.GetHashCode());

        public bool CanUndo => _undoStack.Count != 0;

        public bool CanRedo => _redoStack.Count != 0;

        public void Undo(int levels = 1)
        {
            Replay(levels, _undoStack, _redoStack, UndoExecuting, UndoExecuted, operation => operation.Undo());
        }

        public void Redo(int levels = 1)
        {
            Replay(levels, _redoStack, _undoStack, RedoExecuting, RedoExecuted, operation => operation.Redo());
        }

        public void Insert(IOperation operation)
        {
            if (_isUndoRedoing) return;

            // A committing transaction hands its TransactionOperation to the transaction that
            // encloses it, or to the stack when it is the outermost one.
            var open = _transactions.Count - (operation is TransactionOperation ? 1 : 0);
            if (open > 0)
            {
                _transactions[open - 1].Insert(operation);
                return;
            }

            OnInsert(operation);
        }

        /// <summary>
        /// 把操作压入撤销栈并清空重做栈。
        /// </summary>
        protected virtual void OnInsert(IOperation operation)
        {
            SnapshotForCanUndoAndCanRedo();
            _undoStack.Push(operation);
            _redoStack.Clear();
            RaiseUndoRedoEnableChanged();
        }

        public void ClearAll()
        {
            SnapshotForCanUndoAndCanRedo();
            _undoStack.Clear();
            _redoStack.Clear();
            RaiseUndoRedoEnableChanged();
        }

        public virtual IUndoRedoTransaction BeginTransaction()
        {
            UndoRedoTransaction transaction = null;
            transaction = new UndoRedoTransaction(this, () => _transactions.Remove(transaction));
            _transactions.Add(transaction);
            return transaction;
        }

        private void Replay(int levels, LimitedStack<IOperation> from, LimitedStack<IOperation> to,
            EventHandler<OperationEventArgs> executing, EventHandler<OperationEventArgs> executed, Action<IOperation> replay)
        {
            SnapshotForCanUndoAndCanRedo();
            for (var i = 0; i < levels && from.Count != 0; i++)
            {
                var operation = from.Pop();
                var args = new OperationEventArgs(operation);
                executing?.Invoke(this, args);
                _isUndoRedoing = true;
                try
                {
                    replay(operation);
                }
                finally
                {
                    _isUndoRedoing = false;
                }

                to.Push(operation);
                executed?.Invoke(this, args);
            }

            RaiseUndoRedoEnableChanged();
        }

        private void SnapshotForCanUndoAndCanRedo()
        {
            _canUndoSnapshot = CanUndo;
            _canRedoSnapshot = CanRedo;
        }

        private void RaiseUndoRedoEnableChanged()
        {
            // Raised only when CanUndo or CanRedo really changed since the snapshot.
            if (_canUndoSnapshot == CanUndo && _canRedoSnapshot == CanRedo) return;
            UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
