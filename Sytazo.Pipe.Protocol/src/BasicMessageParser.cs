/*
 * Converts messages to and from frames made of a four-byte id followed by the message's own binary
 * body. The outgoing id comes from the MessageAttribute on the message. The incoming id picks a
 * template from the loader given to SetLoader; that template's type is instantiated fresh and
 * filled through FromBinary. The Try variants turn exceptions into a false result.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public class BasicMessageParser : IMessageParser
    {
        private IMessageLoader _messageLoader;

        public void SetLoader(IMessageLoader loader)
        {
            _messageLoader = loader;
        }

        public virtual byte[] ParseData(IMessage message)
        {
            var attr = AttributeUtility<MessageAttribute>.GetFirstCustomAttribute(message, false);
            if (attr == null)
                throw new Exception(string.Format("{0} message missing the MessageAttribute", message.GetType().FullName));

            // BitConverter uses machine byte order, so on a little-endian machine id 9902 becomes
            // the bytes AE 26 00 00.
            var messageIdBytes = BitConverter.GetBytes(attr.Id);
            return BytesUtility.CombineBytes(messageIdBytes,message.ToBinary());
        }

        public virtual bool TryParseData(IMessage message, out byte[] data)
        {
            try
            {
                data = ParseData(message);
                return true;
            }
            catch (Exception)
            {
                data = null;
                return false;
            }
        }

        public virtual IMessage ParseMessage(byte[] data)
        {
            if (_messageLoader == null) throw new NullReferenceException("MessageLoader");

            // The first four bytes are read as the id; data shorter than four bytes throws, and
            // TryParseMessage reports that as false.
            var key = BitConverter.ToInt32(data, default(int));
            if (_messageLoader.TryGetMessage(key, out var template))
            {
                // The template supplies only the type; the new instance needs a parameterless
                // constructor.
                var message = (IMessage)Activator.CreateInstance(template.GetType());
                // The body is the bytes after the four-byte id.
                var bytes = BytesUtility.SelectBytes(data, 4);
                try
                {
                    message.FromBinary(bytes);
                }
                catch (Exception)
                {
                    // A body that fails to decode yields null instead of an exception.
                    return null;
                }
                return message;
            }
            return null;
        }

        public virtual bool TryParseMessage(byte[] data, out IMessage message)
        {
            try
            {
                message = ParseMessage(data);
                // A null result from an unknown id or a bad body is reported as false.
                return message != null;
            }
            catch (Exception)
            {
                message = null;
                return false;
            }
        }
    }
}
