namespace Sytazo.EasiNote.Pipe.Core
{
    using Sytazo.Pipe.Protocol;

    /// <summary>
    /// new() requires TSession to have a public parameterless constructor.
    /// </summary>
    public interface IChannelMessageHandler<in TMessage, TSession> : IChannelMessageHandler, IMessageHandler where TMessage: IMessage where TSession: MessageSession, new()
    {
        void Handle(TMessage message, TSession sender, MessageServer server, MessageChannel<TSession> channel);
    }
}
