/*
 * A pipe that takes a preprocessor and lets callers register or unregister typed callbacks for a
 * message type T.
 */
using System;
namespace Sytazo.Pipe.Protocol
{
    public interface IMessageProxy : IMessagePipe, IDisposable
    {
        void SetPreprocessor(IMessagePreprocessor messagePreprocessor);

        void Register<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage;
        void Unregister<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage;
    }
}
