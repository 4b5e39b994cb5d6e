/*
 * An IOperation into which a Board can be injected through a settable property.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    public interface IInjectBoardOperation : IOperation
    {
        Board Board { get; set; }
    }
}
