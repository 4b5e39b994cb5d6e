/*
 * Groups operations into one undoable unit: Redo replays them in list order, and Undo replays them
 * in reverse. A committed transaction produces a TransactionOperation. NotifyOperation forwards
 * Undo and Redo to protected hooks that do nothing unless overridden.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Documents
{
    /// <summary>
    /// 由多个操作组合而成的操作：重做按顺序执行，撤销按相反顺序执行。
    /// </summary>
    public class CombinationOperation : IOperation
    {
        public CombinationOperation(IList<IOperation> operations)
        {
            // The list is kept by reference, so later changes to it alter what Undo and Redo
            // replay.
            Operations = operations;
        }

        /// <summary>
        /// A passed array becomes Operations at a fixed size, so Add or Remove on it throws
        /// NotSupportedException.
        /// </summary>
        public CombinationOperation(params IOperation[] operations) : this((IList<IOperation>) operations)
        {
        }

        /// <summary>
        /// 组合中的操作，按执行顺序排列。
        /// </summary>
        public IList<IOperation> Operations { get; }

        public virtual void Undo()
        {
            // For A then B, B is undone before A, so each operation is reversed in the state it
            // left.
            foreach (var operation in Operations.Reverse())
            {
                operation.Undo();
            }
        }

        public virtual void Redo()
        {
            foreach (var operation in Operations)
            {
                operation.Redo();
            }
        }
    }

    /// <summary>
    /// 一个事务提交的全部操作，作为一个操作撤销与重做。
    /// </summary>
    public class TransactionOperation : CombinationOperation
    {
        public TransactionOperation(IList<IOperation> operations) : base(operations)
        {
        }
    }

    /// <summary>
    /// 撤销与重做分别通过 <see cref="OnUndo"/> 与 <see cref="OnRedo"/> 执行的操作基类。
    /// </summary>
    public abstract class NotifyOperation : IOperation
    {
        public virtual void Undo()
        {
            OnUndo();
        }

        public virtual void Redo()
        {
            OnRedo();
        }

        protected virtual void OnUndo()
        {
        }

        protected virtual void OnRedo()
        {
        }
    }
}
