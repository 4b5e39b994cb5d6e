/*
 * Adapts an untyped IMessage to a typed handler: Raise casts to T and calls Reaie, so a message of
 * another type throws an InvalidCastException.
 */
namespace Sytazo.Pipe.Protocol
{
    public abstract class MessageCallback<T> where T : IMessage
    {
        public abstract void Reaie(string from, T message);

        public void Raise(string from, IMessage message)
        {
            Reaie(from, (T)message);
        }
    }
}
