/*
 * Contract for converting messages to bytes and bytes back into messages, using a loader supplied
 * through SetLoader.
 */
namespace Sytazo.Pipe.Protocol
{
    public interface IMessageParser
    {
        void SetLoader(IMessageLoader loader);

        byte[] ParseData(IMessage message);
        bool TryParseData(IMessage message, out byte[] data);

        IMessage ParseMessage(byte[] data);
        bool TryParseMessage(byte[] data, out IMessage message);
    }
}
