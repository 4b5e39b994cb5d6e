using System;

namespace Sytazo.Documents
{
    /// <summary>
    /// 撤销/重做的事务：事务中插入的操作在提交时合并为一个操作。
    /// </summary>
    public interface IUndoRedoTransaction : IDisposable
    {
        /// <summary>
        /// 向事务加入一个已经执行的操作。
        /// </summary>
        void Insert(IOperation operation);

        /// <summary>
        /// 提交：把事务中的操作作为一个操作插入提供程序。
        /// </summary>
        void Commit();

        /// <summary>
        /// 回滚：丢弃事务中的操作。
        /// </summary>
        void Rollback();
    }

    /// <summary>
    /// 撤销/重做操作提供程序。
    /// </summary>
    public interface IUndoRedoProvider
    {
        /// <summary>
        /// 撤销执行之前触发的事件。
        /// </summary>
        event EventHandler<OperationEventArgs> UndoExecuting;

        /// <summary>
        /// 重做执行之前触发的事件。
        /// </summary>
        event EventHandler<OperationEventArgs> RedoExecuting;

        /// <summary>
        /// 撤销执行之后触发的事件。
        /// </summary>
        event EventHandler<OperationEventArgs> UndoExecuted;

        /// <summary>
        /// 重做执行之后触发的事件。
        /// </summary>
        event EventHandler<OperationEventArgs> RedoExecuted;

        /// <summary>
        /// <see cref="CanUndo"/> 或 <see cref="CanRedo"/> 发生变化之后触发的事件。
        /// </summary>
        event EventHandler UndoRedoEnableChanged;

        /// <summary>
        /// 撤销 <paramref name="levels"/> 个操作。
        /// </summary>
        void Undo(int levels = 1);

        /// <summary>
        /// 重做 <paramref name="levels"/> 个操作。
        /// </summary>
        void Redo(int levels = 1);

        /// <summary>
        /// 添加一个已经执行的操作，它会在下次撤销时被撤销。
        /// </summary>
        void Insert(IOperation operation);

        /// <summary>
        /// 清除所有的撤销/重做操作。
        /// </summary>
        void ClearAll();

        /// <summary>
        /// 开启一个撤销/重做的事务。
        /// </summary>
        IUndoRedoTransaction BeginTransaction();

        /// <summary>
        /// 由撤销栈组成的状态：撤销栈改变时值随之改变。
        /// </summary>
        int CurrentState { get; }

        /// <summary>
        /// 是否可以撤销。
        /// </summary>
        bool CanUndo { get; }

        /// <summary>
        /// 是否可以重做。
        /// </summary>
        bool CanRedo { get; }
    }
}
