/*
 * Carries a session that failed a heartbeat probe and its channel, raised before that session is
 * closed and removed.
 */
using System;

namespace Sytazo.EasiNote.Pipe.Core
{
    public class ChannelSessionDisconnectedEventArgs<TSession> : EventArgs where TSession : MessageSession, new()
    {
        public TSession Session { get; private set; }

        public MessageChannel<TSession> Channel { get; private set; }

        public ChannelSessionDisconnectedEventArgs(TSession session, MessageChannel<TSession> channel)
        {
            Session = session;
            Channel = channel;
        }
    }
}
