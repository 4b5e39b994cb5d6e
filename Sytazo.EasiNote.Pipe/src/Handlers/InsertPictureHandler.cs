/*
 * Forwards a picture insert only when the path names an existing file here; File.Exists is false
 * for empty paths, so nothing is replied.
 */
using System.IO;
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class InsertPictureHandler : EasiNoteMessageHandlerBase<InsertPictureMessage>
    {
        protected override bool IsValidMessage(InsertPictureMessage message, ActionMessageSession sender, MessageServer server, MessageChannel<ActionMessageSession> channel)
        {
            return File.Exists(message.FilePath);
        }
    }
}
