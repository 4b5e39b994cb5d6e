/*
 * Declares an undo/redo history service. Operations are recorded through Insert and stepped back
 * or forward by a level count that defaults to one. Each direction has paired executing and
 * executed events.
 */
using System;

namespace Sytazo.Paint.Histories
{
    /// <summary>
    /// Define an interface for undo&amp;redo operations.
    /// </summary>
    public interface IUndoRedoService
    {
        int CurrentState { get; }

        bool CanUndo { get; }

        bool CanRedo { get; }

        void Undo(int levels = 1);

        void Redo(int levels = 1);

        void Insert(IOperation operation);

        void ClearAll();

        event EventHandler<OperationEventArgs> UndoExecuting;

        event EventHandler<OperationEventArgs> RedoExecuting;

        event EventHandler<OperationEventArgs> UndoExecuted;

        event EventHandler<OperationEventArgs> RedoExcuted;
    }
}
