namespace Sytazo.Pipe.Protocol
{
    /// <summary>
    /// Typed handler. The contravariant parameters let a handler written for a base message type
    /// serve derived ones.
    /// </summary>
    public interface IMessageHandler<in TMessage, in TSession, in TServer> : IMessageHandler
        where TMessage : IMessage
        where TSession : IMessageSession
        where TServer : IMessageServer
    {
        void Handle(TMessage message, TSession session, TServer server, IMessagePipe messagePipe);
    }
}
