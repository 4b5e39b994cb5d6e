/*
 * Shared flow for commands aimed at a whiteboard app. A message that fails IsValidMessage is
 * dropped with no reply. Otherwise a target identifier is chosen. If there is none, the sender
 * gets a ResponseMessage with Code 0. If there is one, the sender gets Code 1 and the original
 * message is forwarded to every session whose Identifier matches. Subclasses override the
 * validation or the two outcome hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    public abstract class EasiNoteMessageHandlerBase<T> : IChannelMessageHandler<T, ActionMessageSession>
        where T : IMessage
    {
        public void Handle(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            if (!IsValidMessage(message, sender, server, channel))
            {
                return;
            }

            string easiNoteIdentifier = GetEasiNoteIdentifier(server);

            if (string.IsNullOrEmpty(easiNoteIdentifier))
            {
                OnEasiNoteInactive(message, sender, server, channel);
            }
            else
            {
                OnEasiNoteActive(message, sender, server, channel, easiNoteIdentifier);
            }
        }

        protected virtual void OnEasiNoteInactive(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            sender.TrySend(new ResponseMessage { Code = "0" });
        }

        protected virtual void OnEasiNoteActive(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel, string identifier)
        {
            sender.TrySend(new ResponseMessage { Code = "1" });
            // The sender itself also receives the forwarded message if its own Identifier matches.
            channel.DistributeMessage(message, s => !string.IsNullOrEmpty(s.Identifier) && s.Identifier.Equals(identifier));
        }

        protected virtual bool IsValidMessage(T message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            return true;
        }

        protected static string GetEasiNoteIdentifier(MessageServer server)
        {
            string identifier = server.ActionContext.ActiviteApp;

            // 没有白板软件处于激活状态
            if (String.IsNullOrEmpty(identifier))
            {
                // 没有白板软件已经启动
                if (!server.ActionContext.AppStartTimeDict.Any())
                {
                    // Returns the empty or null identifier unchanged, which Handle treats as no
                    // target.
                    return identifier;
                }

                // 选取最新启动的一个白板
                KeyValuePair<string, DateTime> pair = server.ActionContext.AppStartTimeDict.OrderByDescending(x => x.Value).First();
                identifier = pair.Key;
            }
            return identifier;
        }
    }
}
