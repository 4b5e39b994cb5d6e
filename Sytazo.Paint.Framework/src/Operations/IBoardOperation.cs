/*
 * An IOperation bound to a settable Board and a read-only slide id.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework.Operations
{
    public interface IBoardOperation : IOperation
    {
        string SlideId { get; }
        Board Board { get; set; }
    }
}
