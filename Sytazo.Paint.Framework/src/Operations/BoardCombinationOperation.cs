/*
 * Combination of child operations tied to one board; both constructors pass the operations to the
 * base and store the board, read back through Board.
 */
using System.Collections.Generic;
using Sytazo.Documents;
namespace Sytazo.Paint.Framework.Operations;
public class BoardCombinationOperation : CombinationOperation, IBoardOperationBase, IOperation
{
    private readonly Board _board;

    public BoardCombinationOperation(Board board, IList<IOperation> operations)
        : base(operations)
    {
        _board = board;
    }

    public BoardCombinationOperation(Board board, params IOperation[] operations)
        : base(operations)
    {
        _board = board;
    }

    public Board Board => _board;

}
