/*
 * Debug-time insert filter that rejects operations outside the known scopes. An operation passes
 * if it is slide, board or application scoped; a combination passes only when every child passes,
 * checked recursively; anything else throws ArgumentException naming its type.
 */
using System;
using System.Linq;
using Sytazo.Documents;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework.Operations;

internal class NormalizeOperationsUndoRedoInsertFilter : IBoardUndoRedoInsertFilter
{
    public void FilterInsert(IOperation operation)
    {
        if (!CheckOperationNormative(operation))
            throw new ArgumentException($"传入的{operation.GetType().FullName}不符合规范，" +
                $"要求所有撤销重做必须是属于 ApplicationOperationBase BoardOperationBase SlideOperationBase ElementOperationBase 的任意一级");
    }

    private bool CheckOperationNormative(IOperation operation)
    {

        if (operation is ISlideOperationBase || operation is IBoardOperationBase)
            return true;
        if (operation is IApplicationOperationBase)
            return true;

        if (operation is CombinationOperation combinationOperation)
        {
            // A combination with no children passes, since All is true for an empty sequence.
            return combinationOperation.Operations.All(CheckOperationNormative);

        }
        return false;
    }
}
