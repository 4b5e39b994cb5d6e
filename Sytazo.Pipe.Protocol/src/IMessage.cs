/*
 * Contract for a message that converts itself to and from binary data.
 */
namespace Sytazo.Pipe.Protocol
{
    public interface IMessage
    {
        byte[] ToBinary();
        void FromBinary(byte[] data);
    }
}
