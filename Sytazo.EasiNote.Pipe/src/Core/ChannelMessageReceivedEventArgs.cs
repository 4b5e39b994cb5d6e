/*
 * Carries one parsed message and the session it arrived on, from MessageChannel to subscribers
 * such as MessageServer.
 */
using System;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Core
{
    public class ChannelMessageReceivedEventArgs : EventArgs
    {
        public MessageSession Session { get; private set; }

        public IMessage Message { get; private set; }

        public ChannelMessageReceivedEventArgs(MessageSession session, IMessage message)
        {
            Session = session;
            Message = message;
        }
    }
}
