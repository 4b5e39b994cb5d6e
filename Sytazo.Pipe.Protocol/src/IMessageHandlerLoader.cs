/*
 * Contract for loading handler types from a type list and looking up the handler for a given
 * message.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageHandlerLoader
    {
        int TryLoad(IEnumerable<Type> types);
        int Load(IEnumerable<Type> types);

        IMessageHandler GetHandler(IMessage message);
        bool TryGetHandler(IMessage message, out IMessageHandler handler);
    }
}
