/*
 * Handles an app leaving. Its session is dropped from the channel without being closed. For a
 * whiteboard app, its identifier is also cleared from the foreground slot if it holds it and
 * removed from the start-time records, so it is never picked as a target again.
 */
using System;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class AppExitHandler : IChannelMessageHandler<AppExitMessage, ActionMessageSession>
    {
        public void Handle(AppExitMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            channel.RemoveSession(sender);

            if (sender.AppFlag == AppFlag.EasiNote)
            {
                // 清除当前激活的白板软件
                if (server.ActionContext.ActiviteApp == sender.Identifier)
                {
                    server.ActionContext.ActiviteApp = String.Empty;
                }

                // 清除启动时间记录
                if (server.ActionContext.AppStartTimeDict.ContainsKey(sender.Identifier))
                {
                    server.ActionContext.AppStartTimeDict.Remove(sender.Identifier);
                }
            }
        }
    }
}
