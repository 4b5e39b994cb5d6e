namespace Sytazo.EasiNote.Pipe.Core
{
    using Sytazo.Pipe.Protocol;

    /// <summary>
    /// Marker that MessageHandlerLoader looks up by name to find the channel handlers.
    /// </summary>
    public interface IChannelMessageHandler : IMessageHandler
    {
    }

    /// <summary>
    /// new() requires TSession to have a public parameterless constructor.
    /// </summary>
    public interface IChannelMessageHandler<in TMessage, TSession> : IChannelMessageHandler, IMessageHandler where TMessage: IMessage where TSession: MessageSession, new()
    {
        void Handle(TMessage message, TSession sender, MessageServer server, MessageChannel<TSession> channel);
    }
}
