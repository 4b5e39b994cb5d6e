/*
 * Insert filter that stamps the provider's board onto operations as they enter the undo stack. It
 * sets Board on IBoardOperation and IInjectBoardOperation instances, then recurses into the
 * children of a CombinationOperation, so nested operations at any depth receive the board.
 */
using Sytazo.Documents;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework.Operations;

internal class BoardInjectUndoRedoInsertFilter : IBoardUndoRedoInsertFilter
{
    private readonly Board _board;

    private Board Board => _board;

    public void FilterInsert(IOperation operation)
    {
        InjectBoard(operation);
    }

    public BoardInjectUndoRedoInsertFilter(Board board)
    {
        _board = board;
    }


    private void InjectBoard(IOperation operation)
    {
        if (operation is IBoardOperation boardOperation)
            boardOperation.Board = Board;

        if (operation is IInjectBoardOperation injectBoardOperation)
            injectBoardOperation.Board = Board;
        if (operation is CombinationOperation combinationOperation)
            foreach (var item in combinationOperation.Operations)
            {
                InjectBoard(item);
            }
    }

}
