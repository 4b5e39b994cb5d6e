/*
 * Event data holding a received message and its sender string. The generic form holds the message
 * typed; BasicMessageClient creates it by reflection through the (from, message) constructor.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public class MessageEventArgs : EventArgs
    {
        public string From { get; set; }

        public IMessage Message { get; set; }

        public MessageEventArgs(string from, IMessage message)
        {
            From = from;
            Message = message;
        }
    }

    public class MessageEventArgs<T> : EventArgs where T : IMessage
    {
        public string From { get; set; }

        public T Message { get; set; }

        public MessageEventArgs(string from, T message)
        {
            From = from;
            Message = message;
        }
    }
}
