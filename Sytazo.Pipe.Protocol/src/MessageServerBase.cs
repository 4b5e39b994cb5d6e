/*
 * Base for servers that dispatch messages to handlers taken from an IMessageHandlerLoader, and
 * that can raise local events through LocalRaised. Handle finds the handler for the message's
 * runtime type and calls its public Handle method by reflection, passing the message, the session,
 * this server and the pipe.
 */
using System;
using System.Reflection;

namespace Sytazo.Pipe.Protocol
{
    public abstract class MessageServerBase : IMessageServer
    {
        protected IMessagePipe MessagePipe;
        protected IMessageHandlerLoader HandlerLoader;

        public event EventHandler<MessageEventArgs> LocalRaised;

        protected MessageServerBase(IMessagePipe messagePipe)
        {
            MessagePipe = messagePipe;
        }

        public void SetHandler(IMessageHandlerLoader loader)
        {
            HandlerLoader = loader;
        }

        public bool Handle(IMessage message, IMessageSession session)
        {
            if (HandlerLoader == null) return false;

            IMessageHandler handler;
            if (!HandlerLoader.TryGetHandler(message, out handler)) return false;

            try
            {
                // If the handler has no public method named Handle, GetMethod returns null and the
                // resulting NullReferenceException gives false.
                handler.GetType().GetMethod("Handle").Invoke(handler, new object[] { message, session, this, MessagePipe });
                return true;
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (TargetInvocationException)
            {
                // An exception thrown inside the handler arrives wrapped and still counts as
                // handled; failures to make the call return false.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SendToLocal(MessageEventArgs messageEventArgs)
        {
            LocalRaised?.Invoke(this, messageEventArgs);
        }
    }
}
