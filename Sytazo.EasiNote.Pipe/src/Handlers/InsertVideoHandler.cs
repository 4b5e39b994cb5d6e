/*
 * Same check for video inserts: a missing file or an empty path drops the message without any
 * reply.
 */
using System.IO;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class InsertVideoHandler : EasiNoteMessageHandlerBase<InsertVideoMessage>
    {
        protected override bool IsValidMessage(InsertVideoMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            return File.Exists(message.FilePath);
        }
    }
}
