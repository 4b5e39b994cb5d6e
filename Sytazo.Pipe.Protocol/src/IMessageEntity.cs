/*
 * Contract for an entity that carries raw message bytes as a settable property.
 */
namespace Sytazo.Pipe.Protocol
{
    public interface IMessageEntity
    {
        byte[] MessageData { get; set; }
    }
}
