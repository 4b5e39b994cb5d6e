/*
 * Registers a connecting app. The app name is parsed case-insensitively into AppFlag, and a name
 * that does not parse leaves the session untouched. On success the session gets a fresh GUID
 * identifier. A whiteboard app also becomes the foreground app and has its start time recorded,
 * which later decides the target when nothing is in front.
 */
using System;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class AppHandshakeHandler : IChannelMessageHandler<AppHandshakeMessage, ActionMessageSession>
    {
        public void Handle(AppHandshakeMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            AppFlag flag;
            bool result = Enum.TryParse(message.AppName, true, out flag);

            if (!result)
            {
                return;
            }

            sender.AppFlag = flag;
            sender.Identifier = Guid.NewGuid().ToString();

            if (sender.AppFlag == AppFlag.EasiNote)
            {
                server.ActionContext.ActiviteApp = sender.Identifier;

                if (!server.ActionContext.AppStartTimeDict.ContainsKey(sender.Identifier))
                {
                    server.ActionContext.AppStartTimeDict.Add(sender.Identifier, DateTime.Now);
                }
            }
        }
    }
}
