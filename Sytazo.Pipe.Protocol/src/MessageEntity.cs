/*
 * Holds one framed message body and its length; the one-argument constructor takes the length from
 * the array and uses 0 for null.
 */
namespace Sytazo.Pipe.Protocol
{
    public class MessageEntity : IMessageEntity
    {
        public int MessageLength { get; set; }
        public byte[] MessageData { get; set; }

        public MessageEntity(byte[] data) : this(data, data == null ? 0 : data.Length) { }

        public MessageEntity(byte[] data, int length)
        {
            MessageData = data;
            MessageLength = length;
        }
    }
}
