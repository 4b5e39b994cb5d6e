/*
 * Contract for a server that takes a handler loader, handles session messages and raises
 * LocalRaised.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageServer
    {
        void SetHandler(IMessageHandlerLoader loader);

        bool Handle(IMessage message, IMessageSession session);

        event EventHandler<MessageEventArgs> LocalRaised;
    }
}
