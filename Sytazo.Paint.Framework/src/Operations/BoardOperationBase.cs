/*
 * Abstract base for board-level operations; the board is fixed at construction and subclasses must
 * supply redo and undo.
 */
using Sytazo.Documents;
namespace Sytazo.Paint.Framework.Operations;

/// <summary>
/// 板的操作基类
/// </summary>
public abstract class BoardOperationBase : NotifyOperation, IBoardOperationBase
{
    private readonly Board _board;

    protected abstract override void OnRedo();

    protected abstract override void OnUndo();

    protected BoardOperationBase(Board board)
    {
        _board = board;
    }

    public Board Board =>
        _board;

}
