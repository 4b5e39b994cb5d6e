/*
 * Uses the base flow unchanged: no validation, reply, forward to target.
 */
using Sytazo.EasiNote.Pipe.Core;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Pipe.Handlers
{
    internal class RequestHandler : EasiNoteMessageHandlerBase<RequestMessage>
    {
    }
}
