using System;

namespace Sytazo.Pipe.Protocol
{
    public class SessionEventArgs : EventArgs
    {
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
}
