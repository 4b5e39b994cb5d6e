/*
 * Clears the foreground app whoever sends it, so targeting falls back to the most recently started
 * whiteboard.
 */
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class AppDeactivateHandler : IChannelMessageHandler<AppDeactivateMessage, ActionMessageSession>
    {
        public void Handle(AppDeactivateMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            server.ActionContext.ActiviteApp = string.Empty;
        }
    }
}
