/*
 * Undo/redo provider bound to a board that runs its insert filters on each operation before the
 * base insert, and wraps transactions so inserted operations are counted. The board-injecting
 * filter is first in the list; debug builds add the normalizing filter after it.
 */
using System.Collections.Generic;
using Sytazo.ComponentModel;
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations;

public class BoardUndoRedoProvider : UndoRedoProvider
{
    private readonly List<IBoardUndoRedoInsertFilter> _operationUndoRedoInsertFilters;
    /// <summary>
    /// Without a limit the operation count cap is uint.MaxValue.
    /// </summary>
    public BoardUndoRedoProvider(Board board) : this(board, uint.MaxValue)
    {

    }
    public BoardUndoRedoProvider(Board board, uint limitedOperationCount)
        : base(limitedOperationCount)
    {
        _board = board;
        _operationUndoRedoInsertFilters = new List<IBoardUndoRedoInsertFilter>()
            {
                new BoardInjectUndoRedoInsertFilter(board),
            };

        // Added through the public list property, which callers can also use to add or remove
        // filters later.
        if (DebuggingProperties.IsDebug)
            BoardUndoRedoInsertFilterList.Add(new NormalizeOperationsUndoRedoInsertFilter());
    }

    protected override void OnInsert(IOperation operation)
    {
        // Filters run in list order; one that throws stops the insert before base.OnInsert.
        foreach (var item in BoardUndoRedoInsertFilterList)
        {
            item.FilterInsert(operation);
        }

        base.OnInsert(operation);
    }

    public override IUndoRedoTransaction BeginTransaction()
    {
        return new BoardUndoRedoTransaction(this, base.BeginTransaction());
    }
    public List<IBoardUndoRedoInsertFilter> BoardUndoRedoInsertFilterList => _operationUndoRedoInsertFilters;

    private readonly Board _board;
    public Board Board => _board;
}

/// <summary>
/// Wraps a base transaction; every member forwards to it, and Insert also counts.
/// </summary>
public class BoardUndoRedoTransaction : IUndoRedoTransaction
{
    private readonly BoardUndoRedoProvider _provider;
    private readonly IUndoRedoTransaction _undoRedoTransaction;
    public BoardUndoRedoTransaction(BoardUndoRedoProvider provider, IUndoRedoTransaction undoRedoTransaction)
    {
        _provider = provider;
        _undoRedoTransaction = undoRedoTransaction;
    }

    public int OperationCount { get; private set; }

    public void Insert(IOperation operation)
    {
        // Counted before forwarding, so an insert that throws is still counted; Rollback does not
        // reset the count.
        OperationCount++;
        _undoRedoTransaction.Insert(operation);
    }

    public void Commit()
    {
        _undoRedoTransaction.Commit();
    }

    public void Rollback()
    {
        _undoRedoTransaction.Rollback();
    }

    public void Dispose()
    {
        _undoRedoTransaction.Dispose();
    }
}
