/*
 * Marks the sender as the foreground app by storing its identifier; a session without a handshake
 * stores null, which counts as none.
 */
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class AppActivateHandler : IChannelMessageHandler<AppActivateMessage, ActionMessageSession>
    {
        public void Handle(AppActivateMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            server.ActionContext.ActiviteApp = sender.Identifier;
        }
    }
}
