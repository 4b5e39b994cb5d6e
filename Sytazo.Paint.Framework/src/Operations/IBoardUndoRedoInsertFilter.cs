/*
 * A filter hook that is called with an IOperation being inserted.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    public interface IBoardUndoRedoInsertFilter
    {
        void FilterInsert(IOperation operation);
    }
}
