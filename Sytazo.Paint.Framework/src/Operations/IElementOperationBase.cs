using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Marks operations on elements of one slide.
    /// </summary>
    interface IElementOperationBase : IOperation
    {
    }
}
