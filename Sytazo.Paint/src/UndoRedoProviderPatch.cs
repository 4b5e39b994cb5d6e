/*
 * Gives an inserted operation the board passed with it, and does the same for operations nested
 * inside combinations.
 */
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint;

/// <summary>
/// UndoRedoProvider的补丁类
/// </summary>
public static class UndoRedoProviderPatch
{
    /// <summary>
    /// Insert方法的插入后方法
    /// </summary>
    /// <param name="board"></param>
    /// <param name="operation"></param>
    public static void PostPatch_Insert(Board board, IOperation operation)
    {
        InjectBoard(board, operation);
    }

    /// <summary>
    /// 对插入的操作对象注入board对象
    /// </summary>
    /// <param name="board"></param>
    /// <param name="operation"></param>
    private static void InjectBoard(Board board, IOperation operation)
    {
        if (operation is IBoardOperation boardOperation)
        {
            boardOperation.Board = board;
        }

        // Checked separately from the test above, so an operation implementing both interfaces has
        // both properties set.
        if (operation is IInjectBoardOperation bkOperation)
        {
            bkOperation.Board = board;
        }

        // A combination that is itself a board operation gets the board above, then its children
        // at any depth get it through recursion.
        if (operation is CombinationOperation combination)
        {
            foreach (var item in combination.Operations)
            {
                InjectBoard(board, item);
            }
        }
    }
}
