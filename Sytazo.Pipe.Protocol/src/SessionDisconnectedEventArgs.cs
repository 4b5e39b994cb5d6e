/*
 * Event argument types that carry the BasicMessageSession an event concerns, plus a variant that
 * also carries the received IMessage.
 */
using System;

namespace Sytazo.Pipe.Protocol
{
    public class SessionEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor; the private setter leaves it unchanged afterwards.
        /// </summary>
        public BasicMessageSession Session { get; private set; }

        public SessionEventArgs(BasicMessageSession session)
        {
            Session = session;
        }
    }

    public class SessionMessageReceivedEventArgs : SessionEventArgs
    {
        public IMessage Message { get; private set; }

        public SessionMessageReceivedEventArgs(BasicMessageSession session, IMessage message) : base(session)
        {
            Message = message;
        }
    }

    public class SessionDisconnectedEventArgs : SessionEventArgs
    {
        /// <summary>
        /// Adds nothing beyond the session.
        /// </summary>
        public SessionDisconnectedEventArgs(BasicMessageSession session) : base(session) { }
    }
}
