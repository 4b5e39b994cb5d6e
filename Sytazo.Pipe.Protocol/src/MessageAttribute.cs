/*
 * Tags a message class with the integer id used on the wire, plus a type and a mode that default
 * to MessageType.Default and MessageMode.Default. MessageLoader maps ids to classes through this
 * attribute, and BasicMessageParser writes Id before the body.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public class MessageAttribute : Attribute
    {
        public int Id { get; private set; }
        public MessageType Type { get; private set; }
        public MessageMode Mode { get; private set; }

        public MessageAttribute(int messageId) : this(messageId, MessageType.Default, MessageMode.Default) { }

        public MessageAttribute(int messageId, MessageType messageType) : this(messageId, messageType, MessageMode.Default) { }

        public MessageAttribute(int messageId, MessageType messageType, MessageMode messageMode)
        {
            Id = messageId;
            Type = messageType;
            Mode = messageMode;
        }
    }
}
