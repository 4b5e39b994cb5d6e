/*
 * Contract for sending messages to one id, to several ids, or to all of them, and for raising
 * Received when messages arrive.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessagePipe : IDisposable
    {
        void Send(IMessage message, string id);
        void Send(IEnumerable<IMessage> messages, string id);
        void Send(IMessage message, IEnumerable<string> ids);
        void SendToAll(IMessage message);
        event EventHandler<MessageEventArgs> Received;
    }
}
