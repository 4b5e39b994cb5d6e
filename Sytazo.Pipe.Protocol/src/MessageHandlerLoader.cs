/*
 * Builds a map from message type to a handler instance by scanning candidate types with
 * reflection. A type qualifies if it implements the handler interface. For each generic interface
 * it implements, the first type argument is taken as the message type, and a new instance is
 * stored if that message type is not yet mapped. Load throws on a failing type while TryLoad skips
 * it; both return how many entries were added. The generic subclass narrows the interface searched
 * and also requires the second type argument's name to match TSession.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public class MessageHandlerLoader : IMessageHandlerLoader
    {
        protected readonly IDictionary<Type, IMessageHandler> MessageDicts = new Dictionary<Type, IMessageHandler>();

        public int TryLoad(IEnumerable<Type> types)
        {
            return Load(types, true);
        }

        public int Load(IEnumerable<Type> types)
        {
            return Load(types, false);
        }

        protected virtual int Load(IEnumerable<Type> types, bool ignoreError)
        {
            var handlerCount = 0;
            // GetInterface searches by name, so the match is on the interface's simple name.
            var baseType = typeof(IMessageHandler).Name;

            foreach (var type in types)
            {
                try
                {
                    var interfaceType = type.GetInterface(baseType);
                    if (interfaceType == null) continue;
                    foreach (var handler in type.GetInterfaces())
                    {
                        var arguments = handler.GetGenericArguments();

                        // Non-generic interfaces are skipped; for IMessageHandler<Ping>, Ping
                        // becomes the key.
                        if (arguments.Length == 0) continue;
                        // A new instance is created for each matching interface, so a type that
                        // handles two message types is stored as two separate instances.
                        var handlerInstance = Activator.CreateInstance(type) as IMessageHandler;
                        if (handlerInstance == null) continue;
                        var messageType = arguments[0];
                        // The first handler found for a message type wins; later ones are ignored
                        // and not counted.
                        if (MessageDicts.ContainsKey(messageType)) continue;
                        MessageDicts.Add(messageType, handlerInstance);
                        handlerCount++;
                    }
                }
                catch (Exception)
                {
                    if (ignoreError) continue;
                    // The original exception is replaced by one that names the failing type.
                    throw new Exception(string.Format("{0} load error.", type.Name));
                }
            }

            return handlerCount;
        }

        public IMessageHandler GetHandler(IMessage message)
        {
            // The lookup uses the exact runtime type and returns null when no handler is mapped.
            MessageDicts.TryGetValue(message.GetType(), out var handler);
            return handler;
        }

        public bool TryGetHandler(IMessage message, out IMessageHandler handler)
        {
            return MessageDicts.TryGetValue(message.GetType(), out handler);
        }
    }

    public class MessageHandlerLoader<THandler, TSession> : MessageHandlerLoader
        where THandler : IMessageHandler
        where TSession : IMessageSession
    {
        public new THandler GetHandler(IMessage message)
        {
            return (THandler)base.GetHandler(message);
        }

        protected override int Load(IEnumerable<Type> types, bool ignoreError)
        {
            var handlerCount = 0;
            var baseType = typeof(THandler).Name;

            foreach (var type in types)
            {
                try
                {
                    var interfaceType = type.GetInterface(baseType);
                    if (interfaceType == null) continue;
                    foreach (var handler in type.GetInterfaces())
                    {
                        var arguments = handler.GetGenericArguments();

                        // The session argument is compared by simple name. For example, arguments
                        // (Ping, MySession) pass when TSession is named MySession, whatever its
                        // namespace.
                        if (arguments.Length < 2 || !arguments[1].Name.Equals(typeof(TSession).Name)) continue;
                        var handlerInstance = Activator.CreateInstance(type) as IMessageHandler;
                        if (handlerInstance == null) continue;
                        var messageType = arguments[0];
                        if (MessageDicts.ContainsKey(messageType)) continue;
                        MessageDicts.Add(messageType, handlerInstance);
                        handlerCount++;
                    }
                }
                catch (Exception)
                {
                    if (ignoreError) continue;
                    throw new Exception(string.Format("{0} load error.", type.Name));
                }
            }

            return handlerCount;
        }
    }
}
