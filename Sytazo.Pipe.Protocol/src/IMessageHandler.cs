namespace Sytazo.Pipe.Protocol
{
    /// <summary>
    /// Marker of every handler; loaders hand handlers out under this type.
    /// </summary>
    public interface IMessageHandler
    {
    }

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
