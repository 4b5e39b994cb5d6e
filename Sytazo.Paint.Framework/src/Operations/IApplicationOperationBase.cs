using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Marks operations on the application rather than on a board, slide or element.
    /// </summary>
    interface IApplicationOperationBase : IOperation
    {
    }
}
