/*
 * Internal IOperation variant whose Board can be read but not set.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    interface IBoardOperationBase : IOperation
    {
        Board Board { get; }
    }
}
